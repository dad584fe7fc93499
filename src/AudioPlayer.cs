/*
 * Plays looping or one-shot background music and switches sound-effect muting, keeping the
 * player's music and sound-effect choices in persistent storage. The first instance to wake
 * becomes the static Instance. On waking it plays the default track if configured, applies the
 * stored sound-effect choice to the mixer and syncs the optional toggles. A one-shot track runs
 * under a temporary mixer snapshot while a coroutine waits for it to finish and then brings back
 * the default track; StopBackgroundTrack cancels that coroutine along with playback. Sound effects
 * are muted by moving the mixer to a named snapshot, either from the stored choice or temporarily
 * through MuteSFX and UnmuteSFX.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Audio;
using Utility;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class AudioPlayer : MonoBehaviour {
    [SerializeField]
    private AudioClip backgroundTrack;
    [SerializeField]
    private AudioMixerSnapshot defaultBGSnapshot;
    [SerializeField]
    private AudioMixerSnapshot temporaryBGSnapshot;
    [SerializeField]
    private AudioMixer sfxMixer;
    [SerializeField]
    private AudioMixerGroup sfxMixerGroup;

    [Tooltip("In Seconds")]
    [SerializeField]
    private float timeToTransitionToTempBG = 0.3f;
    [Tooltip("In Seconds")]
    [SerializeField]
    private float timeToTransitionToBG = 0.3f;

    [Tooltip("Stars playing the configured background track on Awake")]
    [SerializeField]
    private bool playBGTrackOnAwake;

    [Tooltip("(Optional) Wire up the Music Toggle here")]
    [SerializeField]
    private Toggle musicToggle;

    [Tooltip("(Optional) Wire up the SFX Toggle here")]
    [SerializeField]
    private Toggle sfxToggle;

    /// <summary>
    /// Set by a successful Play call and cleared by StopBackgroundTrack; it is not cleared when a
    /// one-shot track ends by itself, and it is not set when the default track is skipped because
    /// music is off.
    /// </summary>
    private bool isPlayingBackgroundTrack;
    private AudioSource bgAudioSource;

    // Singleton Instance
    [SuppressMessageAttribute("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling"), SuppressMessageAttribute("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance"), SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"), SuppressMessageAttribute("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode")]
    public static AudioPlayer Instance { get; private set; }

    // Background Preferences
    private readonly string PREF_MUSIC_OFF_KEY = "MusicIsOff";
    private readonly string PREF_SFX_OFF_KEY = "SFXIsOff";
    /// <summary>
    /// Reads default to false, so music plays until the player turns it off; each write is saved
    /// straight away. Only ToggleBackgroundTrack changes it.
    /// </summary>
    public bool PrefersMusicOff {
        get {
            return StorageHelper.GetBool(PREF_MUSIC_OFF_KEY, false);
        }
        private set {
            StorageHelper.SetBool(PREF_MUSIC_OFF_KEY, value);
            StorageHelper.Save();
        }
    }

    // SFX Preferences
    private readonly string PREF_SFX_MIXER_NORMAL_SNAPSHOT = "Normal";
    private readonly string PREF_SFX_MIXER_MUTED_SNAPSHOT = "Muted";
    private bool PrefersSFXOff {
        get {
            return StorageHelper.GetBool(PREF_SFX_OFF_KEY, false);
        }

        set {
            StorageHelper.SetBool(PREF_SFX_OFF_KEY, value);
            StorageHelper.Save();
        }
    }

    void Awake() {
        // A duplicate destroys its GameObject and does nothing else.
        if (Instance == null)
            Instance = this;
        else {
            Destroy (this.gameObject);
            return;
        }


        bgAudioSource = GetComponent<AudioSource> ();

        if (playBGTrackOnAwake) {
            // Runs before the toggles are synced, and plays nothing when music was turned off,
            // because a null track checks PrefersMusicOff.
            PlayBackgroundTrack(null);
        }

        SetPreferredSFXMuteState();

        // Set the toggle state if available
        if (musicToggle)
        {
            // Each toggle shows the inverse of its stored "off" preference.
            musicToggle.SetState(!PrefersMusicOff);
        }
        if (sfxToggle)
        {
            sfxToggle.SetState(!PrefersSFXOff);
        }
    }

    // Interaction Methods
    private void SetSFXMuteState(bool isMuted) {
        var snapshot = PREF_SFX_MIXER_NORMAL_SNAPSHOT;

        if (isMuted) {
            snapshot = PREF_SFX_MIXER_MUTED_SNAPSHOT;
        }

        // The SFX mixer must hold snapshots with exactly the two names above, since they are
        // looked up by name on every call; a transition time of zero switches at once.
        sfxMixer.FindSnapshot(snapshot).TransitionTo (0f);
    }

    private IEnumerator WaitAndResetBackgroundTrack(OnBGTrackCompleted callback) {
        // The first loop waits for the source to report playing, so the second loop cannot end
        // before playback has begun; the second loop waits for the one-shot clip to finish.
        while (!bgAudioSource.isPlaying) {
            yield return null;
        }
        while (bgAudioSource.isPlaying) {
            yield return null;
        }
        // The default track restarted here still checks PrefersMusicOff, so with music off the
        // one-shot ends in silence but the callback still fires.
        PlayBackgroundTrack(null);
        if (callback != null) {
            callback ();
        }
    }

    public delegate void OnBGTrackCompleted();

    /// <summary>
    /// A null track plays the default looping background, and only if music is not turned off. A
    /// given track is one-shot and always plays, even when music is off; when it ends the default
    /// track resumes and the callback fires, unless StopBackgroundTrack stopped it.
    /// </summary>
    public void PlayBackgroundTrack(AudioClip bgTrack = null, OnBGTrackCompleted callback = null) {
        bool isBGTemporary = false;
        bool shouldPlay = true;
        if (bgTrack == null) {
            bgAudioSource.clip = backgroundTrack;
            bgAudioSource.loop = true;
            // The snapshot transitions even when music is off and nothing is played.
            defaultBGSnapshot.TransitionTo (timeToTransitionToBG);
            shouldPlay = !PrefersMusicOff;
        } else {
            bgAudioSource.clip = bgTrack;
            temporaryBGSnapshot.TransitionTo (timeToTransitionToTempBG);
            bgAudioSource.loop = false;
            isBGTemporary = true;
        }

        if (shouldPlay) {
            isPlayingBackgroundTrack = true;
            bgAudioSource.Play();

            if (isBGTemporary) {
                StartCoroutine(WaitAndResetBackgroundTrack(callback));
            }
        }
    }

    public void StopBackgroundTrack() {
        if (isPlayingBackgroundTrack) {
            bgAudioSource.Stop ();
            // This cancels any pending WaitAndResetBackgroundTrack, so the default track is not
            // restarted and the callback is not called.
            StopAllCoroutines ();
            isPlayingBackgroundTrack = false;
        }
    }

    public AudioMixerGroup GetSFXMixerGroup() {
        return sfxMixerGroup;
    }

    public void ToggleBackgroundTrack() {
        // The preference is flipped and saved first, then read back to choose between stopping and
        // playing the default track.
        PrefersMusicOff = !PrefersMusicOff;
        if (PrefersMusicOff) {
            StopBackgroundTrack ();
        } else {
            PlayBackgroundTrack (null);
        }
    }

    public void ToggleSFXTrack() {
        PrefersSFXOff = !PrefersSFXOff;
        SetPreferredSFXMuteState ();
    }

    public void SetPreferredSFXMuteState() {
        SetSFXMuteState (PrefersSFXOff);
    }

    /// <summary>
    /// MuteSFX and UnmuteSFX change only the mixer, not the stored preference;
    /// SetPreferredSFXMuteState puts the mixer back to the stored choice.
    /// </summary>
    public void MuteSFX() {
        SetSFXMuteState (true);
    }

    public void UnmuteSFX() {
        SetSFXMuteState (false);
    }
}
