using System.Collections;
using UnityEngine;

/// <summary>
/// An object the player can pick up, drag and drop. Dropped, it lands on a snap point nearby or
/// settles: inside a floor it stays, above a surface or floor it falls onto the first top edge below.
/// </summary>
[RequireComponent(typeof(Base))]
[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(SpriteRenderer))]
public class Draggable : MonoBehaviour {
    public delegate void OnAnyDraggedEventHandler(Draggable draggable);
    public static event OnAnyDraggedEventHandler OnAnyDraggedStartEvent;
    public static event OnAnyDraggedEventHandler OnAnyDraggedEndEvent;

    /// <summary>
    /// While set, landings make no sound.
    /// </summary>
    public static bool shouldMuteOnStart;
    /// <summary>
    /// Whether freshly spawned draggables fall visibly or are placed at once.
    /// </summary>
    public static bool shouldAnimateOnInitialDrop;

    [Tooltip("The sound of landing")]
    [SerializeField]
    private AudioClip dropClip;
    [Tooltip("World units per second")]
    [SerializeField]
    private float fallSpeed = 8f;

    private SpriteRenderer spriteRenderer;
    private string restingSortingLayer;
    private int restingSortingOrder;

    public bool IsHeld { get; private set; }

    void Awake() {
        spriteRenderer = GetComponent<SpriteRenderer>();
        restingSortingLayer = spriteRenderer.sortingLayerName;
        restingSortingOrder = spriteRenderer.sortingOrder;
    }

    public Vector2 GetDragPosition() {
        return transform.position;
    }

    public float GetDragHeight() {
        return GetComponent<Collider2D>().bounds.size.y;
    }

    public void PickUp() {
        IsHeld = true;
        spriteRenderer.sortingLayerName = World.SelectedSortingLayer;
        spriteRenderer.sortingOrder = World.SelectedSortingOrder;
        var snappable = GetComponent<Snappable>();
        if (snappable) {
            snappable.Release();
        }
        if (OnAnyDraggedStartEvent != null) {
            OnAnyDraggedStartEvent(this);
        }
    }

    /// <summary>
    /// Keeps the object inside the world less its base's edges, with z following y.
    /// </summary>
    public void SetPosition(Vector2 position) {
        var limits = PositionLimits.Create(GetComponent<Base>());
        float x = Mathf.Clamp(position.x, limits.Left, limits.Right);
        float y = Mathf.Clamp(position.y, limits.Lower, limits.Upper);
        transform.position = new Vector3(x, y, World.CalculateZIndexForY(y));
    }

    public void OnDragged(Vector3 position, float tiltAngle) {
        transform.rotation = Quaternion.Euler(0f, 0f, tiltAngle);
    }

    public void Drop() {
        IsHeld = false;
        transform.rotation = Quaternion.identity;
        spriteRenderer.sortingLayerName = restingSortingLayer;
        spriteRenderer.sortingOrder = restingSortingOrder;
        var snappable = GetComponent<Snappable>();
        if (snappable && snappable.TrySnap()) {
            Land();
        } else {
            Stabilize(true);
        }
        if (OnAnyDraggedEndEvent != null) {
            OnAnyDraggedEndEvent(this);
        }
    }

    public void Spawned() {
        Stabilize(shouldAnimateOnInitialDrop);
    }

    /// <summary>
    /// Settles the object where it is, unless a snap point holds it.
    /// </summary>
    public void Stabilize(bool shouldAnimate) {
        var snappable = GetComponent<Snappable>();
        if (snappable && snappable.IsSnapped) {
            return;
        }
        Vector2 position = transform.position;
        if (Physics2D.Raycast(position, Vector2.zero, Mathf.Infinity, World.FloorLayerMask)) {
            Land();
            return;
        }
        var below = Physics2D.Raycast(position, new Vector2(0f, -1f), Mathf.Infinity, World.FloorLayerMask | World.SurfaceLayerMask);
        if (!below) {
            return;
        }
        float targetY = ColliderHelper.GetTopEdge(below.collider);
        if (shouldAnimate) {
            StartCoroutine(Fall(targetY));
        } else {
            SetPosition(new Vector2(position.x, targetY));
            Land();
        }
    }

    IEnumerator Fall(float targetY) {
        while (!IsHeld && transform.position.y > targetY) {
            var position = transform.position;
            SetPosition(new Vector2(position.x, Mathf.Max(targetY, position.y - fallSpeed * Time.deltaTime)));
            yield return null;
        }
        if (!IsHeld) {
            SetPosition(new Vector2(transform.position.x, targetY));
            Land();
        }
    }

    private void Land() {
        if (!shouldMuteOnStart) {
            GetComponent<SFXPlayer>().PlaySFX(dropClip);
        }
    }
}
