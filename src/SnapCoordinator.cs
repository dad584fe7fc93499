/*
 * Tracks SnapPoints in a static set and finds the closest available one a Snappable may snap to.
 * Awake seeds the set with the SnapPoints found in the scene and subscribes to SnapPoint's static
 * enable and disable events to keep it current. The search reads that set, so a coordinator must
 * have woken first.
 */
using System.Collections.Generic;
using UnityEngine;

public class SnapCoordinator : MonoBehaviour
{

    private static HashSet<SnapPoint> snapPoints;

    private void Awake()
    {
        SnapPoint[] snapPointsArray = FindObjectsOfType<SnapPoint>();

        snapPoints = new HashSet<SnapPoint>(snapPointsArray);
        SnapPoint.OnEnabledEvent    += new SnapPoint.OnEnabledEventHandler(AddSnapPoint);
        SnapPoint.OnDisabledEvent   += new SnapPoint.OnDisabledEventHandler(RemoveSnapPoint);
    }

    private void OnDestroy()
    {
        // A new delegate for the same instance method equals the one added earlier, so the removal
        // works.
        SnapPoint.OnEnabledEvent    -= new SnapPoint.OnEnabledEventHandler(AddSnapPoint);
        SnapPoint.OnDisabledEvent   -= new SnapPoint.OnDisabledEventHandler(RemoveSnapPoint);
    }

    public static SnapPoint FindNearestSnapPointForSnappable(Snappable snappable)
    {
        SnapPoint nearestSnapPoint = null;
        float nearestDistanceSquared = Mathf.Infinity;

        HashSet<SnapChannel>    snappableSnapChannels   = new HashSet<SnapChannel>(snappable.snapChannels);
        Vector3                 snapPosition            = snappable.transform.position;

        foreach (SnapPoint snapPoint in snapPoints)
        {
            // Reject if snappable does not belong to the snap point's channel
            if (snapPoint.IsAvailable && snappableSnapChannels.Contains(snapPoint.snapChannel))
            {
                // Passing the Vector3 difference to Vector2.SqrMagnitude drops z, so distance is
                // measured in x and y only. Squared values avoid a square root and are compared
                // with a squared threshold.
                float distanceFromSnapPointSquared = Vector2.SqrMagnitude(snapPosition - snapPoint.transform.position);
                bool isWithinProximityThreshold = distanceFromSnapPointSquared <= snapPoint.SnapProximityThresholdSquared;

                // If found, select snap point which is closer
                if (isWithinProximityThreshold && distanceFromSnapPointSquared < nearestDistanceSquared)
                {
                    nearestSnapPoint        = snapPoint;
                    nearestDistanceSquared  = distanceFromSnapPointSquared;
                }
            }
        }

        return nearestSnapPoint;
    }

    private void AddSnapPoint(SnapPoint snapPoint)
    {
        snapPoints.Add(snapPoint);
    }

    private void RemoveSnapPoint(SnapPoint snapPoint)
    {
        snapPoints.Remove(snapPoint);
    }
}
