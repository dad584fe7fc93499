/*
 * AnimateHide waits hideTime seconds in a coroutine, deactivates this object, then raises
 * OnHiddenEvent. Deactivating the object earlier stops both the coroutine and the event.
 */
using System.Collections;
using UnityEngine;

public class LoadingScreen : MonoBehaviour {
    public delegate void OnHiddenEventHandler();
    public event OnHiddenEventHandler OnHiddenEvent;

    [Tooltip("In Seconds")]
    [SerializeField]
    private float hideTime = 0.5f;

    public void AnimateHide() {
        StartCoroutine(Hide());
    }

    IEnumerator Hide() {
        yield return new WaitForSeconds(hideTime);
        gameObject.SetActive(false);
        if (OnHiddenEvent != null) {
            OnHiddenEvent();
        }
    }
}
