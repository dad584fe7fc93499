/*
 * Runs a list of Instructions one after another. Each instruction's completion event advances a
 * stored list enumerator and begins the next instruction, and running past the end raises
 * OnCompletedEvent once. Handlers and the enumerator are set up in Awake, so StartRunning must
 * come after Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class InstructionSet : MonoBehaviour {
    [Tooltip("The list of Instructions to execute")]
    public List<Instruction> instructions;
    
    private enum State {
        Initialized,
        InProgress,
        Completed,
    }
    private State currentState;
    /// <summary>
    /// A mutable struct enumerator kept in a field; making the field readonly or copying it into a
    /// local would make MoveNext advance a copy. Changing the list after Awake invalidates it.
    /// </summary>
    private List<Instruction>.Enumerator instructionIterator;

    public delegate void OnCompletedEventHandler();
    public event OnCompletedEventHandler OnCompletedEvent;

    // Lifecycle Events

    void Awake() {
        currentState = State.Initialized;
        instructionIterator = instructions.GetEnumerator ();

        foreach (var instruction in instructions) {
            instruction.OnCompletionEvent += GoToNextInstruction;
        }
    }

    // Iterative Methods

    public void StartRunning() {
        if (currentState == State.Initialized) {
            currentState = State.InProgress;
            // With an empty list MoveNext fails at once, so the set completes immediately.
            GoToNextInstruction ();
        }
    }

    void StopRunning() {
        if (currentState == State.InProgress) {
            currentState = State.Completed;
            if (OnCompletedEvent != null) {
                OnCompletedEvent ();
            }
        }
    }

    void GoToNextInstruction() {
        if (currentState == State.InProgress) {
            if (instructionIterator.MoveNext ()) {
                instructionIterator.Current.Begin ();
            } else {
                StopRunning ();
            }
        }
    }

    void OnDestroy() {
        // Unsubscribes every listed instruction, wherever it lives.
        foreach (var instruction in instructions) {
            instruction.OnCompletionEvent -= GoToNextInstruction;
        }
    }


}
