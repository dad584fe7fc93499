/*
 * Checks the audio player through the menu and game scenes: music and sound-effect toggles that
 * survive a host reset, a single lasting player instance, a one-off track that runs a callback,
 * and sound effects played on pooled sources. Music is the AudioSource on the "Audio" object. The
 * effects state is the name of the current snapshot on the player's private sfx mixer, which is
 * "Normal" or "Muted" in these tests.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AudioTests {
    /// <summary>
    /// Looked up again on each read, so after a restart it finds the newly built source.
    /// </summary>
    static AudioSource Music { get { return TestWorld.Object("Audio").GetComponent<AudioSource>(); } }
    static string SfxSnapshot { get { return TestWorld.Get<UnityEngine.Audio.AudioMixer>(AudioPlayer.Instance, "sfxMixer").currentSnapshot.name; } }

    [Fact]
    public void MusicAndSoundTogglesAreSavedAndShownAfterARestart() {
        using (new TestWorld()) {
            Host.LoadScene("Menu");
            Assert.True(Music.isPlaying);
            Assert.True(Music.loop);
            Assert.Equal("Normal", SfxSnapshot);
            Host.Click("Music");
            Host.Click("Sounds");
            Assert.False(Music.isPlaying);
            Assert.Equal("Muted", SfxSnapshot);
            Assert.True(TestWorld.Object("Music Off").activeSelf);

            // A reset followed by registering the scenes again stands in for a restart, and both
            // toggles must come back off.
            Host.Reset();
            Scenes.Register();
            Host.LoadScene("Menu");
            Assert.False(Music.isPlaying);
            Assert.Equal("Muted", SfxSnapshot);
            Assert.True(TestWorld.Object("Music Off").activeSelf);
            Assert.True(TestWorld.Object("Sounds Off").activeSelf);
            // Music is switched back on here; the restored toggle state is not a one-way lock.
            Host.Click("Music");
            Assert.True(Music.isPlaying);
            Assert.True(TestWorld.Object("Music On").activeSelf);
        }
    }

    [Fact]
    public void ASecondPlayerGoesAndTheFirstStaysTheInstance() {
        using (new TestWorld()) {
            Host.LoadScene("Menu");
            var first = AudioPlayer.Instance;
            // Instantiating a copy of the player's object makes a second player, which is
            // destroyed within one frame; Assert.False holds because a destroyed Object tests
            // false.
            var copy = Object.Instantiate(first.gameObject, Vector3.zero, Quaternion.identity);
            Host.Frame();
            Assert.False(copy);
            Assert.Same(first, AudioPlayer.Instance);
            first.MuteSFX();
            Assert.Equal("Muted", SfxSnapshot);
            first.UnmuteSFX();
            Assert.Equal("Normal", SfxSnapshot);
        }
    }

    [Fact]
    public void AGivenTrackPlaysOnceEvenWithMusicOffThenTheCallbackRuns() {
        using (new TestWorld()) {
            Host.LoadScene("Menu");
            // Music is toggled off first, so the given track must play even so.
            AudioPlayer.Instance.ToggleBackgroundTrack();
            var done = 0;
            // At 44100 samples and 44100 Hz the jingle lasts 1 second, so after 1.2 seconds it has
            // ended. The callback has then run once, and the menu track is back as the clip but
            // not playing, because music is still off.
            AudioPlayer.Instance.PlayBackgroundTrack(AudioClip.Create("Jingle", 44100, 1, 44100, false), () => done++);
            Assert.Equal("Jingle", Music.clip.name);
            Assert.True(Music.isPlaying);
            Host.RunSeconds(1.2f);
            Assert.Equal(1, done);
            Assert.Equal("Menu Music", Music.clip.name);
            Assert.False(Music.isPlaying);
        }
    }

    [Fact]
    public void SoundEffectsPlayOnPooledSourcesRoutedToTheSfxGroup() {
        using (new TestWorld()) {
            Host.LoadScene("Game");
            var player = TestWorld.Object("Apple").GetComponent<SFXPlayer>();
            // A null clip starts no source.
            player.PlaySFX(null);
            Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.name == "SFX Source");
            // At 22050 samples and 44100 Hz the clip lasts 0.5 seconds. The 0.6-second wait below
            // outlasts it, and by then the source is back in the pool's private Available list.
            player.PlaySFX(AudioClip.Create("Pop", 22050, 1, 44100, false));
            var playing = Object.FindObjectsOfType<AudioSource>().Single(s => s.isPlaying && s.name == "SFX Source");
            Assert.Same(AudioPlayer.Instance.GetSFXMixerGroup(), playing.outputAudioMixerGroup);
            var available = TestWorld.Get<System.Collections.Generic.List<AudioSource>>(AudioSourcePool.Instance, "Available");
            Assert.DoesNotContain(playing, available);
            Host.RunSeconds(0.6f);
            Assert.Contains(playing, available);
            // A second pool is destroyed within a frame, leaving one.
            Object.Instantiate(AudioSourcePool.Instance.gameObject, Vector3.zero, Quaternion.identity);
            Host.Frame();
            Assert.Single(Object.FindObjectsOfType<AudioSourcePool>());
        }
    }
}
