/*
 * Moves Draggable objects with the pointer by handling the drag start, drag and drag end events
 * that InputHandler raises as static events. The handlers are subscribed in Awake and removed in
 * OnDestroy. Pick-up records where the object sits relative to the touch and may add a lift so it
 * shows above the finger. Dragging keeps that offset, and dropping can take the lift back out.
 * Only one object is carried at a time, held in draggedObject.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

public class DragCoordinator : MonoBehaviour {
    private Draggable draggedObject;
    public InputHandler inputHandler;
    [Tooltip("Applies an offset based on an object's height")]
    public bool applyHeightOffset;
    [Tooltip("Applies an offset when a Draggable is picked up to make it easier to see what it is")]
    public bool applyUXTouchOffset = true;
    public float heightOffsetMultiplier = 1f;
    [Tooltip("Drops a picked up Draggable where the cursor/finger is as opposed to where it is visibly located")]
    public bool shouldDropInPlace = true;
    private Vector2 touchOffset = Vector2.zero;
    private Vector2 pureTouchOffset = Vector2.zero;
    public Vector2 uxTouchOffset = new Vector2(0f, -0.5f);
    [SuppressMessageAttribute("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling"), SuppressMessageAttribute("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance"), SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"), SuppressMessageAttribute("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode")]
    public bool IsDraggingSomething {
        get {
            return this.draggedObject != null;
        }
    }

    /*
     * Event Handlers
     */
    void Awake() {
        RegisterEventHandlers ();
    }

    void RegisterEventHandlers() {
        InputHandler.OnDragStartEvent += PickUpObject;
        InputHandler.OnDraggedEvent += DragObject;
        InputHandler.OnDragEndEvent += DropObject;
    }

    void DeregisterEventHandlers() {
        InputHandler.OnDragStartEvent -= PickUpObject;
        InputHandler.OnDraggedEvent -= DragObject;
        InputHandler.OnDragEndEvent -= DropObject;
    }

    void PickUpObject(RaycastHit2D currentHit, ref bool hasPickedUpObject) {
        // Ensure that there is a new target under the raycast
        if (currentHit.transform != null) {
            this.draggedObject = currentHit.transform.gameObject.GetComponent<Draggable> ();

            // Pick up the Game Object and move it under the cursor.
            if (this.draggedObject) {
                // Compute touch offset
                this.pureTouchOffset = this.draggedObject.GetDragPosition() - this.inputHandler.CurrentTouchPosition;
                // Example: an object at (2, 3) touched at (2, 2.5) gives pureTouchOffset (0, 0.5);
                // subtracting the default uxTouchOffset (0, -0.5) makes touchOffset (0, 1), so the
                // object rides one unit above the touch.
                this.touchOffset = pureTouchOffset;
                if (applyUXTouchOffset) {
                    this.touchOffset -= uxTouchOffset;
                }

                if (applyHeightOffset) {
                    this.touchOffset += new Vector2 (0, this.draggedObject.GetDragHeight ()) * heightOffsetMultiplier;
                }

                this.draggedObject.PickUp ();
                // Reported back through the ref so the caller knows a Draggable was taken; a hit
                // with no Draggable leaves it untouched and draggedObject null.
                hasPickedUpObject = true;
            }
        }
    }

    void DragObject(RaycastHit2D currentHit) {
        if (this.draggedObject != null) {

            Vector2 position = this.inputHandler.CurrentTouchPosition + touchOffset;

            this.draggedObject.SetPosition (position);
            float tiltAngle = 0f;
            this.draggedObject.OnDragged (this.draggedObject.transform.position, tiltAngle);
        }
    }

    void DropObject(RaycastHit2D currentHit) {
        if (this.draggedObject) {
            // The call below resets the position
            if (shouldDropInPlace) {
                // Subtracting touchOffset and adding pureTouchOffset removes the lift; continuing
                // the example, a drag position of (5, 6) drops at (5, 5.5). pureTouchOffset is not
                // reset here, since each pick-up overwrites it.
                var position = this.draggedObject.GetDragPosition () - this.touchOffset + pureTouchOffset;
                this.draggedObject.SetPosition (position);
            }

            this.draggedObject.Drop();
            this.draggedObject = null;
            this.touchOffset = Vector2.zero;
        }
    }

    void OnDestroy() {
        DeregisterEventHandlers ();
    }
}
