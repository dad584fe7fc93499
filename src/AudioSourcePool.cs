using System.Collections;
using Utility;

/// <summary>
/// Singleton pool of AudioSources. Each handed-out source retires itself back to the pool once it
/// has played through.
/// </summary>
public class AudioSourcePool : ObjectPool<UnityEngine.AudioSource> {
    public static AudioSourcePool Instance { get; private set; }

    protected override void Awake() {
        if (Instance == null) {
            // Only the surviving instance builds the pool, so a duplicate never allocates sources.
            base.Awake();
            Instance = this;
        } else {
            Destroy (this.gameObject);
        }
    }
    public override UnityEngine.AudioSource GetNextAvailable() {
        UnityEngine.AudioSource nextAvailable = base.GetNextAvailable ();

        // A source that is never played stays checked out, because the coroutine waits for it to
        // start.
        StartCoroutine (WaitAndRetire (nextAvailable)); // Kick off the retirement of this audiosource

        return nextAvailable;
    }

    IEnumerator WaitAndRetire(UnityEngine.AudioSource audioSource) {
        // Wait for the audio source to be playing
        while (!audioSource.isPlaying) {
            yield return null;
        }

        // Wait for the audio source to complete
        while (audioSource.isPlaying) {
            yield return null;
        }

        Retire (audioSource);
    }
}
