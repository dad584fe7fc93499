/*
 * Drives the game scene with simulated pointer input and checks dragging: items follow the finger,
 * settle on surfaces or the floor, snap to free points, get eaten by the bin, pan or edge-scroll
 * the camera, and set off character interactions. Input is fed either frame by frame through
 * Press, which sets one pointer state and advances one frame, or as whole gestures through
 * TestWorld.Run drag commands that take start and end world coordinates. Positions come from
 * transforms, and animator states from the current state of layer 0.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests {
    static Vector3 At(string name) { return TestWorld.Object(name).transform.position; }
    /// <summary>
    /// Reads the Animator's private state list and returns the first name that layer 0 is currently
    /// in; First throws if no state matches.
    /// </summary>
    static string State(string name) { return TestWorld.Get<System.Collections.Generic.List<Animator.State>>(TestWorld.Object(name).GetComponent<Animator>(), "states").Select(s => s.name).First(n => TestWorld.Object(name).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(n)); }

    /// <summary>
    /// The three flags are the pointer's pressed, held and released states, so a press start passes
    /// down and held together. World coordinates go through the main camera so tests can speak in
    /// world units.
    /// </summary>
    static void Press(float x, float y, bool down, bool held, bool up) {
        Input.Set(down, held, up, Camera.main.WorldToScreenPoint(new Vector3(x, y)));
        Host.Frame();
    }

    [Fact]
    public void DraggedItemsFollowTheFingerAndSettleOnSurfacesOrTheFloor() {
        using (var world = new TestWorld()) {
            world.StartGame();
            Press(-1, -3.9f, true, true, false);
            var sprite = TestWorld.Object("Apple").GetComponent<SpriteRenderer>();
            // While held, the Apple draws on the Dragged layer at order 10, and it returns to
            // Foreground at order 0 on release.
            Assert.Equal(("Dragged", 10), (sprite.sortingLayerName, sprite.sortingOrder));
            Press(2, -2.9f, false, true, false);
            Assert.Equal(new Vector2(2, -2.5f), (Vector2)At("Apple"));
            Press(4.5f, 0.5f, false, true, false);
            Press(4.5f, 0.5f, false, false, true);
            Assert.Equal(("Foreground", 0), (sprite.sortingLayerName, sprite.sortingOrder));
            // Right after release the Apple is still above the floor, between y 0 and 0.4. After a
            // second it has fallen to y -1 with the z that World computes for that y, and its
            // landing sound has played.
            Assert.InRange(At("Apple").y, 0f, 0.4f);
            Host.RunSeconds(1f);
            Assert.Equal(new Vector3(4.5f, -1f, World.CalculateZIndexForY(-1f)), At("Apple"));
            Assert.Contains("Audio: plays 'Apple lands'", world.Log);

            // The Ball is dropped at (-2, -3.5) but is expected to settle at y -3.6.
            TestWorld.Run("drag 1 -4.4 -2 -3.5");
            Assert.Equal(new Vector2(-2, -3.6f), (Vector2)At("Ball"));
            TestWorld.Run("drag -2 -3.5 -1 3");
            // When dropped at y 3, the Ball falls back to y -3.
            Assert.Equal(-3f, At("Ball").y, 3);

            var cup = TestWorld.Object("Cup").GetComponent<Draggable>();
            // Asking for (40, 40) is expected to leave the cup at (17.6, 5.2), within the allowed
            // area.
            cup.SetPosition(new Vector2(40, 40));
            Assert.Equal(new Vector2(17.6f, 5.2f), (Vector2)cup.transform.position);
        }
    }

    [Fact]
    public void WithInputsOffOnlyTheSuperEventsFireAndQuickPressesAreIgnored() {
        using (var world = new TestWorld()) {
            world.StartGame();
            int presses = 0, releases = 0;
            InputHandler.OnTapStartSuperEvent += hit => presses++;
            InputHandler.OnPointerUpSuperEvent += hit => releases++;
            // With inputs off, the drag leaves the Apple at its start, yet the super events still
            // count one press and one release.
            Object.FindObjectsOfType<InputHandler>()[0].EnableInputs = false;
            TestWorld.Run("drag -1 -3.9 2 -3.9");
            Assert.Equal(new Vector2(-1, -4), (Vector2)At("Apple"));
            Assert.Equal((1, 1), (presses, releases));
            Assert.DoesNotContain("Apple lands", world.Log);

            Object.FindObjectsOfType<InputHandler>()[0].EnableInputs = true;
            // After two instant press-release pairs the press count rises by only one, and the
            // Ball is not left held.
            Press(-1, -3.9f, true, true, false);
            Press(-1, -3.9f, false, false, true);
            Press(1, -4.4f, true, true, false);
            Press(1, -4.4f, false, false, true);
            Assert.Equal(2, presses);
            Assert.False(TestWorld.Object("Ball").GetComponent<Draggable>().IsHeld);
        }
    }

    [Fact]
    public void SnappablesLandOnTheNearestFreePointOfTheirChannel() {
        using (var world = new TestWorld()) {
            world.StartGame();
            var bowl = TestWorld.Object("Fruit Bowl").GetComponent<SnapPoint>();
            // A copy of the bowl at (-3.5, 1.15) gives the channel a second free point.
            var second = Object.Instantiate(bowl.gameObject, new Vector3(-3.5f, 1.15f), Quaternion.identity).GetComponent<SnapPoint>();
            TestWorld.Run("drag 1 -4.4 -4.5 1.6");
            // The Ball is expected not to snap to the bowl point at x -5.
            Assert.NotEqual(-5f, At("Ball").x);
            TestWorld.Run("drag -1 -3.9 -4.1 1.4");
            // The Apple is dropped nearer the copy, so it takes the copy's point and makes it
            // unavailable.
            Assert.Equal(new Vector2(-3.5f, 1.15f), (Vector2)At("Apple"));
            Assert.False(second.IsAvailable);

            var pear = Object.Instantiate(TestWorld.Object("Apple"), new Vector3(0, -4), Quaternion.identity);
            pear.name = "Pear";
            // The Pear, a copy of the Apple, takes the remaining original point at x -5. Dragging
            // the Apple off the copy frees that point again.
            TestWorld.Run("drag 0 -3.9 -4.4 1.5");
            Assert.Equal(new Vector2(-5f, 1.15f), (Vector2)At("Pear"));
            TestWorld.Run("drag -3.5 1.2 -3.5 -4");
            Assert.True(second.IsAvailable);
        }
    }

    [Fact]
    public void TheBinDestroysWhatIsLeftOnItButNotWhatIsHeld() {
        using (var world = new TestWorld()) {
            world.StartGame();
            Press(1, -4.4f, true, true, false);
            // Holding the Ball over the bin for ten frames neither destroys it nor starts Chomp.
            // Only a release, followed by two frames, does both.
            for (int i = 0; i < 10; i++) Press(7, -4.3f, false, true, false);
            Assert.True(TestWorld.Object("Ball").activeSelf);
            Assert.Equal("Idle", State("Bin"));
            Press(7, -4.3f, false, false, true);
            Host.RunFrames(2);
            Assert.DoesNotContain(Object.FindObjectsOfType<Draggable>(), d => d.name == "Ball");
            Assert.Equal("Chomp", State("Bin"));
        }
    }

    [Fact]
    public void DraggingNothingPansAndDraggingToAnEdgeScrolls() {
        using (var world = new TestWorld()) {
            world.StartGame();
            var camera = Camera.main.transform;
            Press(-1, -3.9f, true, true, false);
            var edge = Camera.main.WorldToScreenPoint(new Vector3(8, -3.9f));
            for (int i = 0; i < 30; i++) {
                // The pointer is held at the screen point of world x 8 for 30 frames. The camera
                // is expected to scroll to between x 4 and 5 while the held Apple stays about 8
                // units right of it.
                Input.Set(false, true, false, edge);
                Host.Frame();
            }
            Assert.InRange(camera.position.x, 4f, 5f);
            Assert.InRange(At("Apple").x - camera.position.x, 7.8f, 8.01f);
            Input.Set(false, false, true, edge);
            Host.Frame();
            float dropX = camera.position.x;
            Host.RunFrames(10);
            // Once the item is released, the camera stops scrolling.
            Assert.Equal(dropX, camera.position.x);

            TestWorld.Run("drag 0 3 -4 2");
            // Panning moves the camera opposite to the pointer: a drag 4 units left moves it 4
            // units right.
            Assert.Equal(new Vector2(dropX + 4, 1), (Vector2)camera.position);
            TestWorld.Run("drag 0 3 -8 3");
            // A further 8-unit pan is expected to stop at 18 - 5 * 16 / 9, about 9.111, which uses
            // the 16:9 ratio of the default screen.
            Assert.Equal(18 - 5 * 16f / 9, camera.position.x, 3);
        }
    }

    [Fact]
    public void ACharacterDroppedOnAnotherPlaysTheirInteraction() {
        using (var world = new TestWorld()) {
            world.StartGame();
            // Dropping the Bunny on the Bear plays the Bunny's Hug state, leaves the Bear Idle and
            // logs the pairing.
            TestWorld.Run("drag -3 -3.8 -5.8 -4");
            Assert.Equal("Hug", State("Bunny"));
            Assert.Equal("Idle", State("Bear"));
            Assert.Contains("Bunny + Bear => Bunny:Hug", world.Log);

            // This map is built from an empty CharacterInteractions and initialized before it is
            // assigned to the Bear.
            var emptyMap = ScriptableObject.CreateInstance<CharInteractionsMap>();
            emptyMap.characterInteractions = ScriptableObject.CreateInstance<CharacterInteractions>();
            emptyMap.Initialize();
            Scenes.Set(TestWorld.Object("Bear").GetComponent<Character>(), "interactionsMap", emptyMap);
            TestWorld.Run("drag -6.4 -3 -5.9 -3.1");
            // With no entry for Bear + Bunny, an error line with ???? is logged and the Bear stays
            // Idle.
            Assert.Contains("Error: Bear + Bunny => Bear:????", world.Log);
            Assert.Equal("Idle", State("Bear"));
        }
    }
}
