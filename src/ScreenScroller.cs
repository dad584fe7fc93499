/*
 * Each frame while EnableScroller's getter is set, the drag point is tested against the main
 * camera's view. Inside the edge zone, the scroller pans through the camera's Pan. DisableScroller
 * clears the getter.
 */
using UnityEngine;

/// <summary>
/// While enabled, a drag position inside this scroller's edge zone of the view moves the camera that
/// way.
/// </summary>
public class ScreenScroller : MonoBehaviour {
    [Tooltip("The way this scroller moves the camera, e.g. (1, 0) for the right edge")]
    [SerializeField]
    private Vector2 direction;
    [Tooltip("The part of the half view, from its edge, that scrolls")]
    [SerializeField]
    private float edgeZone = 0.2f;
    [Tooltip("World units per second")]
    [SerializeField]
    private float speed = 5f;

    private System.Func<Vector3> positionGetter;

    public void EnableScroller(System.Func<Vector3> dragPositionGetter) {
        positionGetter = dragPositionGetter;
    }

    public void DisableScroller() {
        positionGetter = null;
    }

    void Update() {
        if (positionGetter == null) {
            return;
        }
        var cam = Camera.main;
        Vector2 fromCentre = positionGetter() - cam.transform.position;
        // Scales the offset so the view edges sit at ±1. With size 5 and aspect 2, a point 9 units
        // right gives 0.9, which is past 1 − 0.2 for direction (1, 0), so the camera pans.
        var inView = new Vector2(fromCentre.x / (cam.orthographicSize * cam.aspect), fromCentre.y / cam.orthographicSize);
        if (Vector2.Dot(inView, direction) >= 1f - edgeZone) {
            cam.GetComponent<Pan>().PanBy(direction * speed * Time.deltaTime);
        }
    }
}
