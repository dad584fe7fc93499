/*
 * Reads the world-space top and bottom y of a 2D collider from its axis-aligned bounds.
 */
using UnityEngine;
public static class ColliderHelper {

    public static float GetTopEdge(Collider2D collider) {
        return collider.bounds.max.y;
    }

    public static float GetBottomEdge(Collider2D collider) {
        return collider.bounds.min.y;
    }
}
