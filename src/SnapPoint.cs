/*
 * heldSnappable records the one Snappable a point holds; Hold sets it and Release clears it.
 * Static events report each enable and disable.
 */
using UnityEngine;

public class SnapPoint : MonoBehaviour {
    public delegate void OnEnabledEventHandler(SnapPoint snapPoint);
    public delegate void OnDisabledEventHandler(SnapPoint snapPoint);
    public static event OnEnabledEventHandler OnEnabledEvent;
    public static event OnDisabledEventHandler OnDisabledEvent;

    public SnapChannel snapChannel;
    [Tooltip("How near a dropped Snappable must be to land on this point")]
    [SerializeField]
    private float snapProximityThreshold = 1f;

    private Snappable heldSnappable;

    public bool IsAvailable {
        get {
            return heldSnappable == null;
        }
    }

    /// <summary>
    /// Squared for comparison with a squared distance, e.g. 1.5 gives 2.25.
    /// </summary>
    public float SnapProximityThresholdSquared {
        get {
            return snapProximityThreshold * snapProximityThreshold;
        }
    }

    void OnEnable() {
        if (OnEnabledEvent != null) {
            OnEnabledEvent(this);
        }
    }

    void OnDisable() {
        if (OnDisabledEvent != null) {
            OnDisabledEvent(this);
        }
    }

    /// <summary>
    /// Takes the snappable of this point's channel that rests on it, as placed by loading.
    /// </summary>
    public void Initialize() {
        // IsAvailable is tested on every pass, so only the first matching snappable within 0.01
        // units (0.0001 squared) is taken. Only snappables on active objects are searched.
        foreach (var snappable in FindObjectsOfType<Snappable>()) {
            if (IsAvailable && snappable.snapChannels.Contains(snapChannel) &&
                Vector2.SqrMagnitude(snappable.transform.position - transform.position) < 0.0001f) {
                snappable.SnapTo(this);
            }
        }
    }

    /// <summary>
    /// Replaces any held snappable without telling it. That snappable's IsSnapped then reads false,
    /// because it checks IsHolding.
    /// </summary>
    public void Hold(Snappable snappable) {
        heldSnappable = snappable;
    }

    public bool IsHolding(Snappable snappable) {
        return heldSnappable == snappable;
    }

    public void Release() {
        heldSnappable = null;
    }
}
