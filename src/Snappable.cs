using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lands on the nearest free snap point of one of its channels when dropped, and stays there until
/// picked up.
/// </summary>
public class Snappable : MonoBehaviour {
    public List<SnapChannel> snapChannels;

    private SnapPoint snapPoint;

    public bool IsSnapped {
        get {
            return snapPoint != null && snapPoint.IsHolding(this);
        }
    }

    public bool TrySnap() {
        var nearest = SnapCoordinator.FindNearestSnapPointForSnappable(this);
        if (nearest == null) {
            return false;
        }
        SnapTo(nearest);
        GetComponent<Draggable>().SetPosition(nearest.transform.position);
        return true;
    }

    public void SnapTo(SnapPoint point) {
        snapPoint = point;
        point.Hold(this);
    }

    public void Release() {
        if (IsSnapped) {
            snapPoint.Release();
        }
        snapPoint = null;
    }
}
