/*
 * Finds a LockedSection on this object or its children when it wakes and forwards unlock and
 * destroy requests to it; with none found, both do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

// MonoBehaviour so Unlock Button can be assigned in inspector
public class LockedSectionWrapper : MonoBehaviour {
    private LockedSection lockedSection;

    private void Awake() {
        lockedSection = GetComponentInChildren<LockedSection>();
    }

    public void Unlock() {
        if (lockedSection) {
            // False means no animation: the section's object is destroyed at once.
            lockedSection.Unlock(false);
        }
    }

    public void Destroy() {
        if (lockedSection) {
            Destroy(lockedSection.gameObject);
        }
    }
}
