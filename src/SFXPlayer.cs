using UnityEngine;

public class SFXPlayer : MonoBehaviour {
    /// <summary>
    /// Plays the clip on a pooled source routed to the SFX mixer group. A null clip plays nothing.
    /// </summary>
    public void PlaySFX(AudioClip clip) {
        if (clip == null) {
            return;
        }
        var source = AudioSourcePool.Instance.GetNextAvailable();
        source.outputAudioMixerGroup = AudioPlayer.Instance.GetSFXMixerGroup();
        source.clip = clip;
        source.loop = false;
        source.Play();
    }
}
