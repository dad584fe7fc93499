/*
 * Checks the game scene across its life: the loading period, saving and restoring the scene, a
 * reset of an outdated save, the first-time tutorial, and the time scale. Restart resets the host,
 * registers the scenes again and starts the game. What survives a restart is what the game saved
 * and the PlayerPrefs it set. The helpers look objects up by name each time, so they always read
 * the current scene.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameLifeTests {
    static Vector3 At(string name) { return TestWorld.Object(name).transform.position; }
    /// <summary>
    /// Takes the first InputHandler found; each scene here is expected to hold one.
    /// </summary>
    static InputHandler Input { get { return Object.FindObjectsOfType<InputHandler>()[0]; } }
    static string SfxSnapshot { get { return TestWorld.Get<UnityEngine.Audio.AudioMixer>(AudioPlayer.Instance, "sfxMixer").currentSnapshot.name; } }
    /// <summary>
    /// The layer index is ignored by the Animator, so layer 0 just reads the single state machine.
    /// </summary>
    static bool InState(string name, string state) { return TestWorld.Object(name).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }

    /// <summary>
    /// ftueDone is passed to StartGame, which decides whether the game starts past the tutorial.
    /// </summary>
    static void Restart(TestWorld world, bool ftueDone = true) {
        Host.Reset();
        Scenes.Register();
        world.StartGame(ftueDone);
    }

    [Fact]
    public void WhileLoadingNothingCanBeTouchedOrHeard() {
        using (var world = new TestWorld()) {
            PlayerPrefs.SetInt(Scenes.FTUEStorageKey, 1);
            Host.LoadScene("Game");
            var canvas = Object.FindObjectsOfType<Canvas>()[0];
            Assert.False(canvas.enabled);
            Assert.False(Input.EnableInputs);
            Assert.Equal("Muted", SfxSnapshot);
            Assert.False(Host.Click("Unlock Garden"));
            Host.RunSeconds(0.5f);
            Assert.False(canvas.enabled);
            Host.RunSeconds(0.1f);
            Assert.True(canvas.enabled);
            Assert.True(Input.EnableInputs);
            Assert.Equal("Normal", SfxSnapshot);
            Assert.False(TestWorld.Object("Loading").activeSelf);
            // Draggable stays set to mute on start until the first tap clears it; from then on,
            // the first drop animates.
            Assert.True(Draggable.shouldMuteOnStart);
            TestWorld.Run("tap 0 3");
            Assert.False(Draggable.shouldMuteOnStart);
            Assert.True(Draggable.shouldAnimateOnInitialDrop);
        }
    }

    [Fact]
    public void WithoutRememberingTheSceneItemsSettleAsSpawnedAndNothingIsSaved() {
        using (var world = new TestWorld()) {
            Host.LoadScene("Game");
            Object.FindObjectsOfType<GameLogic>()[0].rememberGameState = false;
            // With remembering off, a ball moved to (1, 2) settles at (1, -3) within a second, and
            // quitting writes no game.json.
            TestWorld.Object("Ball").transform.position = new Vector3(1, 2);
            Host.RunSeconds(1f);
            Assert.Equal(new Vector2(1, -3), (Vector2)At("Ball"));
            Host.Broadcast("OnApplicationQuit");
            Assert.False(File.Exists(Path.Combine(world.SaveDir, "game.json")));
        }
    }

    [Fact]
    public void TheSceneComesBackAsItWasLeft() {
        using (var world = new TestWorld()) {
            PlayerPrefs.SetInt(Scenes.FTUEStorageKey, 1);
            Host.LoadScene("Game");
            // A pause during loading leaves no save file.
            Host.Broadcast("OnApplicationPause", true);
            Assert.False(File.Exists(Path.Combine(world.SaveDir, "game.json")));
            Host.RunSeconds(1f);
            // These drags move the apple to the fruit bowl, drag the ball off past the right edge,
            // and move the cup.
            TestWorld.Run("drag -1 -3.9 -4.5 1.4", "drag 1 -4.4 7 -4.3", "drag 4 -0.9 2 -4");
            var cup = At("Cup");
            Host.Broadcast("OnApplicationQuit");

            Restart(world);
            Assert.Equal(new Vector2(-5, 1.15f), (Vector2)At("Apple"));
            Assert.True(TestWorld.Object("Apple").GetComponent<Snappable>().IsSnapped);
            // FindObjectsOfType with true also searches inactive objects, so the ball is gone
            // entirely, not just hidden.
            Assert.DoesNotContain(Object.FindObjectsOfType<Ref>(true), r => r.name == "Ball");
            Assert.Equal(cup, At("Cup"));
            Assert.False(TestWorld.Object("Flower").activeSelf);
            var flower = TestWorld.Object("Flower");
            Assert.Contains(flower, Object.FindObjectsOfType<LockedSection>()[0].GetLockedItems());

            // The apple is dragged off the bowl, then the game is left through Home, with one
            // frame to act on the click. The restart shows that this path saves too, and that the
            // bowl's snap point is free again.
            TestWorld.Run("drag -5 1.2 -2 -4");
            Assert.True(Host.Click("Home"));
            Host.Frame();
            Restart(world);
            Assert.Equal(new Vector2(-2, -4.05f), (Vector2)At("Apple"));
            Assert.True(TestWorld.Object("Fruit Bowl").GetComponent<SnapPoint>().IsAvailable);
        }
    }

    [Fact]
    public void ASaveOlderThanTheThresholdIsReset() {
        using (var world = new TestWorld()) {
            Directory.CreateDirectory(world.SaveDir);
            // A save marked with version 0.9.0 holds one apple at (3, -5).
            File.WriteAllText(Path.Combine(world.SaveDir, "game.json"),
                "{\"version\":\"0.9.0\",\"objects\":[{\"id\":\"a\",\"prefabName\":\"Apple\",\"position\":{\"x\":3,\"y\":-5,\"z\":0},\"active\":true}],\"lockedSections\":[]}");
            world.StartGame();
            // The outdated save is discarded: the apple is at its spawn point, the file is deleted
            // and the scene holds its five default Refs.
            Assert.Equal(new Vector2(-1, -4), (Vector2)At("Apple"));
            Assert.False(File.Exists(Path.Combine(world.SaveDir, "game.json")));
            Assert.Equal(5, Object.FindObjectsOfType<Ref>().Length);
        }
    }

    [Fact]
    public void TheTutorialStepsOnEachReleaseThenHandsOverOnce() {
        using (var world = new TestWorld()) {
            world.StartGame(ftueDone: false);
            Assert.False(Input.EnableInputs);
            // The tutorial sets a tap timeout of 0.2. On completion it drops to 0.1.
            Assert.Equal(0.2f, TestWorld.Get<float>(Input, "currentTapTimeout"));
            Assert.Same(TestWorld.Object("Bunny").GetComponent<Animator>(), Object.FindObjectsOfType<FTUEInstruction>()[0].animator);
            Assert.True(InState("Bunny", "FTUE_Hello"));
            Assert.False(TestWorld.Object("Home").activeSelf);
            // The drag leaves the apple where it started, yet it moves the bunny on to FTUE_Drag.
            TestWorld.Run("drag -1 -3.9 2 -4");
            Assert.Equal(new Vector2(-1, -4), (Vector2)At("Apple"));
            Assert.True(InState("Bunny", "FTUE_Drag"));
            TestWorld.Run("tap 0 3");
            Assert.True(InState("Bunny", "FTUE_Done"));
            Assert.Contains("FTUE Completed", world.Log);
            Assert.True(Input.EnableInputs);
            Assert.Equal(0.1f, TestWorld.Get<float>(Input, "currentTapTimeout"));
            Assert.True(TestWorld.Object("Home").activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt(Scenes.FTUEStorageKey));

            // The completion key stored above carries over, so although the game starts with
            // ftueDone false, the tutorial doesn't run: the bunny is idle and input is on.
            Restart(world, ftueDone: false);
            Assert.True(InState("Bunny", "Idle"));
            Assert.True(Input.EnableInputs);
        }
    }

    [Fact]
    public void AnFtueThatResetsOnStartRunsAgainAndAnEmptySetCompletesAtOnce() {
        using (new TestWorld()) {
            // The stored key says done, yet resetOnStart makes HasCompleted false after the build.
            PlayerPrefs.SetInt("Done", 1);
            FTUE ftue = null;
            Host.Build(() => {
                var go = new GameObject("FTUE");
                ftue = go.AddComponent<FTUE>();
                ftue.storageKey = "Done";
                ftue.resetOnStart = true;
                ftue.instructionSet = go.AddComponent<InstructionSet>();
            });
            Assert.False(ftue.HasCompleted);
            var completed = 0;
            ftue.OnCompletedEvent += () => completed++;
            // With an empty instruction set, the first StartRunning completes at once; the second
            // adds no further completion.
            ftue.StartRunning();
            ftue.StartRunning();
            Assert.Equal(1, completed);
            Assert.True(ftue.HasCompleted);
        }
    }

    [Fact]
    public void GameLogicAppliesItsTimeScaleEveryFrame() {
        using (var world = new TestWorld()) {
            world.StartGame();
            Object.FindObjectsOfType<GameLogic>()[0].timeScale = 0.5f;
            // Time.timeScale is changed directly, and one frame later GameLogic has put back its
            // own value.
            Time.timeScale = 2f;
            Host.Frame();
            Assert.Equal(0.5f, Time.timeScale);
        }
    }
}
