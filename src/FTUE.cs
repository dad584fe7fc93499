/*
 * Runs an InstructionSet once per player and persists completion as a bool under storageKey.
 * StartRunning does nothing once the stored flag is true, and resetOnStart clears the flag on
 * Awake so the sequence can run again. When the set finishes, the flag is saved and
 * OnCompletedEvent is raised. LatestInstance holds whichever FTUE woke most recently.
 */
using UnityEngine;

public class FTUE : MonoBehaviour {
    [Tooltip("Starts the FTUE on every game load")]
    public bool resetOnStart;
    [Tooltip("The key in PlayerPrefs that will store FTUE Completion state")]
    public string storageKey;
    [Tooltip("The set of instructions to execute for the FTUE")]
    public InstructionSet instructionSet;
    [Tooltip("The InputHandler tap timeout value to use during the FTUE")]
    [SerializeField]
    private float tapTimeout = 0.2f;
    public static FTUE LatestInstance { get; private set; }

    public bool HasCompleted {
        get {
            return Utility.StorageHelper.GetBool (storageKey, false);
        }
        protected set {
            Utility.StorageHelper.SetBool (storageKey, value);
            // Written through StorageHelper, then flushed at once with PlayerPrefs.Save.
            PlayerPrefs.Save ();
        }
    }

    public float TapTimeout {
        get {
            return this.tapTimeout;
        }
    }

    public void StartRunning() {
        if (!HasCompleted) {
            instructionSet.StartRunning ();
        }
    }

    public event OnCompletedEventHandler OnCompletedEvent;
    public delegate void OnCompletedEventHandler();

    void Awake() {
        LatestInstance = this;
        instructionSet.OnCompletedEvent += OnInstructionSetCompleted;
        if (resetOnStart) {
            this.HasCompleted = false;
        }
    }

    void OnDestroy() {
        instructionSet.OnCompletedEvent -= OnInstructionSetCompleted;
    }

    void OnInstructionSetCompleted() {
        // Saved before listeners run, so they already read HasCompleted as true.
        HasCompleted = true;
        Debug.Log ("FTUE Completed");

        if (OnCompletedEvent != null) {
            OnCompletedEvent ();
        }
    }
}
