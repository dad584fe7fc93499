/*
 * Shows a please-wait overlay and asks the Purchaser to restore purchases. The callback dismisses
 * that overlay and shows either the success or the failure overlay.
 */
using UnityEngine;

public class RestorePurchases : MonoBehaviour {
    /** Exposed to Inspector Fields **/

    [SerializeField]
    private Purchaser purchaser;
    [SerializeField]
    private Overlay pleaseWaitOverlay;
    [SerializeField]
    private Overlay successOverlay;
    [SerializeField]
    private Overlay failedOverlay;

    private void Awake() {
        Destroy(gameObject);
    }

    private void OnPurchasesRestored(bool wasSuccessful) {
        pleaseWaitOverlay.Dismiss();
        if (wasSuccessful) {
            successOverlay.Show();
        } else {
            failedOverlay.Show();
        }
    }

    public void Restore() {
        pleaseWaitOverlay.Show();
        // Purchaser calls back at once with false when it is not initialised or the platform is
        // not Apple's.
        purchaser.RestorePurchases(OnPurchasesRestored);
    }
}
