using UnityEngine;

public class Destroyable : MonoBehaviour {
    private bool isBeingDestroyed;

    /// <summary>
    /// Returns false while the object is held or already going.
    /// </summary>
    public bool DestroyDestroyable() {
        var draggable = GetComponent<Draggable>();
        if (isBeingDestroyed || (draggable && draggable.IsHeld)) {
            return false;
        }
        isBeingDestroyed = true;
        Destroy(gameObject);
        return true;
    }
}
