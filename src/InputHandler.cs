/*
 * Update polls mouse button 0 in three phases: press, hold and release. Each phase starts with
 * Touch, which stores the screen point, the world point in CurrentTouchPosition, and a raycast at
 * that point. Whether a gesture pans or drags is settled once, at the press, from the flag the
 * drag-start handlers leave, and it holds until release. SetTapTimeout overrides the tap timeout,
 * and ResetTapTimeout restores the inspector value.
 */
using UnityEngine;

/// <summary>
/// Turns the pointer into press, drag and release events at the touched point in the world. The
/// "super" events fire whether inputs are enabled or not; the drag events only while they are. A
/// drag that picks nothing up pans the camera.
/// </summary>
public class InputHandler : MonoBehaviour {
    /// <summary>
    /// Every drag-start handler gets the same flag by ref. The value left after the last handler
    /// decides between drag and pan.
    /// </summary>
    public delegate void OnDragStartEventHandler(RaycastHit2D hit, ref bool hasPickedUpObject);
    public delegate void OnInputEventHandler(RaycastHit2D hit);

    public static event OnDragStartEventHandler OnDragStartEvent;
    public static event OnInputEventHandler OnDraggedEvent;
    public static event OnInputEventHandler OnDragEndEvent;
    public static event OnInputEventHandler OnTapStartSuperEvent;
    public static event OnInputEventHandler OnPointerUpSuperEvent;

    [Tooltip("A press that comes sooner than this after the previous one is ignored, in seconds")]
    [SerializeField]
    private float tapTimeout = 0.1f;

    private float currentTapTimeout;
    private float lastTapTime = float.NegativeInfinity;
    private bool isPressed;
    private bool isPanning;
    private Vector3 lastScreenPosition;

    public bool EnableInputs { get; set; } = true;
    public Vector2 CurrentTouchPosition { get; private set; }

    void Awake() {
        currentTapTimeout = tapTimeout;
    }

    public void SetTapTimeout(float timeout) {
        currentTapTimeout = timeout;
    }

    public void ResetTapTimeout() {
        currentTapTimeout = tapTimeout;
    }

    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            // Measured from the last accepted press: with 0.1, of presses at 2.00 and 2.05 only
            // the first counts, and a press at 2.12 does count. A dropped press leaves isPressed
            // false, so its hold and release are ignored too.
            if (Time.time - lastTapTime < currentTapTimeout) {
                return;
            }
            lastTapTime = Time.time;
            isPressed = true;
            var hit = Touch();
            if (OnTapStartSuperEvent != null) {
                OnTapStartSuperEvent(hit);
            }
            if (EnableInputs) {
                bool hasPickedUpObject = false;
                if (OnDragStartEvent != null) {
                    OnDragStartEvent(hit, ref hasPickedUpObject);
                }
                isPanning = !hasPickedUpObject;
            }
        } else if (isPressed && Input.GetMouseButton(0)) {
            // Read before Touch moves lastScreenPosition, with the camera not yet moved, so old
            // minus new is the finger's travel reversed. A finger moving 1 unit right pans the
            // camera 1 unit left, within Pan's limits.
            var previous = Camera.main.ScreenToWorldPoint(lastScreenPosition);
            var hit = Touch();
            if (isPanning && EnableInputs) {
                Camera.main.GetComponent<Pan>().PanBy(previous - Camera.main.ScreenToWorldPoint(lastScreenPosition));
            } else if (EnableInputs && OnDraggedEvent != null) {
                OnDraggedEvent(hit);
            }
        }
        // Not chained to the branches above, so a release is seen even in the frame of its press.
        if (isPressed && Input.GetMouseButtonUp(0)) {
            isPressed = false;
            isPanning = false;
            var hit = Touch();
            if (OnPointerUpSuperEvent != null) {
                OnPointerUpSuperEvent(hit);
            }
            if (EnableInputs && OnDragEndEvent != null) {
                OnDragEndEvent(hit);
            }
        }
    }

    private RaycastHit2D Touch() {
        lastScreenPosition = Input.mousePosition;
        CurrentTouchPosition = Camera.main.ScreenToWorldPoint(lastScreenPosition);
        return Physics2D.Raycast(CurrentTouchPosition, Vector2.zero);
    }
}
