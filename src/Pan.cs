using UnityEngine;

/// <summary>
/// Moves the camera it sits on, keeping the view inside the world's collider.
/// </summary>
[RequireComponent(typeof(Camera))]
public class Pan : MonoBehaviour {
    [Tooltip("The collider that covers the whole world")]
    [SerializeField]
    private Collider2D worldCollider;

    public Vector2 MinBounds { get; private set; }
    public Vector2 MaxBounds { get; private set; }

    public void Initialize() {
        MinBounds = worldCollider.bounds.min;
        MaxBounds = worldCollider.bounds.max;
    }

    public void PanBy(Vector2 delta) {
        var cam = GetComponent<Camera>();
        float halfHeight = cam.orthographicSize;
        float halfWidth = halfHeight * cam.aspect;
        var position = transform.position;
        position.x = Limit(position.x + delta.x, MinBounds.x + halfWidth, MaxBounds.x - halfWidth);
        position.y = Limit(position.y + delta.y, MinBounds.y + halfHeight, MaxBounds.y - halfHeight);
        transform.position = position;
    }

    // A world smaller than the view keeps the camera at its centre.
    private static float Limit(float value, float min, float max) {
        return min > max ? (min + max) / 2f : Mathf.Clamp(value, min, max);
    }
}
