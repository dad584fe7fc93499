/*
 * Base for steps run by InstructionSet, with a three-state lifecycle of Initialized, InProgress
 * and Completed. Subclasses override Begin, move to InProgress and call Complete when done, which
 * raises OnCompletionEvent.
 */
using UnityEngine;

public abstract class Instruction : MonoBehaviour {
    protected enum State {
        Initialized,
        InProgress,
        Completed,
    }
    private State currentState;

    public delegate void OnCompletionEventHandler();
    public event OnCompletionEventHandler OnCompletionEvent;

    protected void Initialize() {
        currentState = State.Initialized;
    }

    public virtual void Begin() {
        Debug.LogError ("Begin() not implemented");
    }

    /// <summary>
    /// Only an in-progress instruction can complete, so the event fires at most once per pass
    /// through InProgress.
    /// </summary>
    protected void Complete() {
        if (isInProgress ()) {
            currentState = State.Completed;
            if (OnCompletionEvent != null) {
                OnCompletionEvent ();
            }
        }
    }

    protected void SetInProgress() {
        currentState = State.InProgress;
    }

    protected bool hasInitialized() {
        return currentState == State.Initialized;
    }

    protected bool isInProgress() {
        return currentState == State.InProgress;
    }

    protected bool hasCompleted() {
        return currentState == State.Completed;
    }
}
