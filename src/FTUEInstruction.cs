using UnityEngine;

/// <summary>
/// Drives an Animator through its FTUE states, one trigger per pointer-up, and completes when
/// lastStateName becomes the current state on layer 0.
/// </summary>
public class FTUEInstruction: Instruction {
    [Tooltip("The Animator to run this FTUE on")]
    public Animator animator;
    [Tooltip("The name of the trigger to use to flip through the animator's FTUE states")]
    public string nextStateTrigger;
    [Tooltip("The name of the last state of the FTUE")]
    public string lastStateName;
    [Tooltip("The name of the trigger to use to enable the initial transition to the FTUE state machine")]
    public string enableStateMachineTrigger = "EnableFTUE";
    [Tooltip("When set, fires the trigger once on Begin")]
    [SerializeField]
    private bool setTriggerOnBegin = true;

    /*
     * Initialization
     */
    void Awake() {
        Initialize ();
    }

    /* 
     *  Mouse Methods 
     */
    void Start() {
        // The handler is added in Start but removed in OnDestroy only if the instruction is not
        // yet complete, because Update already removed it on completion.
        InputHandler.OnPointerUpSuperEvent += GoToNextState;
    }

    void OnDestroy() {
        if (!hasCompleted ()) {
            InputHandler.OnPointerUpSuperEvent -= GoToNextState;
        }
    }

    /*
     * Interactions
     */
    public override void Begin() {
        // Begin only acts from the Initialized state, so a second call does nothing.
        if (hasInitialized ()) {
            SetInProgress ();

            if (setTriggerOnBegin) {
                // Load the state machine with this
                animator.SetTrigger (enableStateMachineTrigger);
                // Kick off the state machine
                GoToNextState (default(RaycastHit2D));
            }
        }
    }

    /// <summary>
    /// Inputs outside InProgress are ignored, including those before Begin.
    /// </summary>
    void GoToNextState(RaycastHit2D hit) {
        // Move to the next state in the state machine
        if (isInProgress ()) {
            animator.SetTrigger (nextStateTrigger);
        }
    }

    void Update() {
        if (isInProgress ()) {
            // Once the last state is reached, the instruction is complete
            if (animator.GetCurrentAnimatorStateInfo(0).IsName(lastStateName)) {
                Complete ();

                // Stop listening for any future inputs in this instruction
                InputHandler.OnPointerUpSuperEvent -= GoToNextState;
            }
        }

    }
}
