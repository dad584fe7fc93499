// Stand-in for the Unity engine's renderers, UI, animator, events and audio: nothing is drawn or heard;
// each keeps the state the game sets and reads, and Host.Screen shows it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class SpriteRenderer : Behaviour {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class Canvas : Behaviour { }

    public struct AnimatorStateInfo {
        private readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) { return state == name; }
    }

    /// <summary>A small state machine: states (the first is the default), transitions taken by a trigger
    /// from one state or from any (from empty), and per state an optional event, a method called on the
    /// object's behaviours once the state has run for its length, as an animation event is.</summary>
    public class Animator : Behaviour {
        [Serializable] public class State { public string name; public float length; public string eventMethod; }
        [Serializable] public class Transition { public string from; public string trigger; public string to; }

        public List<State> states = new List<State>();
        public List<Transition> transitions = new List<Transition>();
        [NonSerialized] private State current;
        [NonSerialized] private float enteredAt;
        [NonSerialized] private bool eventSent;

        public Animator AddState(string name, float length = 0f, string eventMethod = null) {
            states.Add(new State { name = name, length = length, eventMethod = eventMethod });
            return this;
        }

        public Animator AddTransition(string from, string trigger, string to) {
            transitions.Add(new Transition { from = from ?? string.Empty, trigger = trigger, to = to });
            return this;
        }

        internal string CurrentStateName { get { return Current?.name; } }
        private State Current { get { return current ?? (current = states.FirstOrDefault()); } }

        public void SetTrigger(string trigger) {
            var from = CurrentStateName;
            var t = transitions.FirstOrDefault(x => x.trigger == trigger && (x.from == from || x.from.Length == 0));
            if (t == null) return;
            current = states.First(s => s.name == t.to);
            enteredAt = Time.time;
            eventSent = false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(CurrentStateName); }

        internal void Tick() {
            var state = Current;
            if (state == null || eventSent || string.IsNullOrEmpty(state.eventMethod) || Time.time - enteredAt < state.length) return;
            eventSent = true;
            Host.SendMessage(gameObject, state.eventMethod);
        }
    }

    public class AudioClip : Object {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays nothing aloud: it logs each play and stop, and is playing from Play until the clip's
    /// length of game time has passed, unless it loops. A new clip stops it, as in Unity.</summary>
    public class AudioSource : Behaviour {
        [SerializeField] private AudioClip m_Clip;
        public AudioClip clip { get { return m_Clip; } set { if (value != m_Clip) playing = false; m_Clip = value; } }
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] private bool playing;
        [NonSerialized] private float startedAt;

        public bool isPlaying { get { return playing && clip != null && (loop || Time.time - startedAt < clip.length); } }

        public void Play() {
            playing = true;
            startedAt = Time.time;
            var snapshot = outputAudioMixerGroup?.audioMixer.currentSnapshot;
            bool muted = snapshot != null && snapshot.volume <= 0f;
            Debug.Log("Audio: plays '" + clip?.name + "'" + (loop ? " (loop)" : "") + (muted ? " (muted)" : ""));
        }

        public void Stop() {
            if (isPlaying) Debug.Log("Audio: stops '" + clip?.name + "'");
            playing = false;
        }
    }
}

namespace UnityEngine.Audio {
    public class AudioMixer : Object {
        private readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        /// <summary>Adds a snapshot with the volume the mixer asset gives it (0 is silent).</summary>
        public AudioMixerSnapshot AddSnapshot(string name, float volume) {
            var snapshot = new AudioMixerSnapshot { name = name, audioMixer = this, volume = volume };
            snapshots.Add(snapshot);
            return snapshot;
        }

        public AudioMixerSnapshot FindSnapshot(string name) { return snapshots.FirstOrDefault(s => s.name == name); }
    }

    public class AudioMixerSnapshot : Object {
        public AudioMixer audioMixer { get; internal set; }
        public float volume { get; internal set; }
        public void TransitionTo(float timeToReach) { audioMixer.currentSnapshot = this; }
    }

    public class AudioMixerGroup : Object {
        public AudioMixer audioMixer;
    }
}

namespace UnityEngine.Events {
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent {
        [NonSerialized] private readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { foreach (var call in calls.ToList()) call(); }
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = string.Empty;
    }

    public class Image : Behaviour { }

    /// <summary>The host clicks it by name; a click is ignored while it is disabled or inactive.</summary>
    public class Button : Behaviour {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
