/*
 * Loads a named scene when the button on this object is clicked or LoadNextScene is called. A
 * coroutine can wait one frame first, then raises OnGoingToNavigateSceneEvent so listeners act
 * before the load, and finally loads in the chosen mode.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Requires a button component to be attached to this GameObject to trigger loading next scene.
[RequireComponent(typeof(Button))]
public class SceneNavigator : MonoBehaviour {
    public delegate void OnGoingToNavigateSceneEventHandler();
    public event OnGoingToNavigateSceneEventHandler OnGoingToNavigateSceneEvent;

    [Tooltip("Should the navigator wait for one frame before loading the next Scene?")]
    [SerializeField]
    private bool shouldWaitOneFrame;
    [Tooltip("The scene to navigate to")]
    public string nextScene;
    [Tooltip("The type of Scene to load")]
    [SerializeField]
    private LoadSceneMode loadSceneMode;

    private void Awake() {
        var button = GetComponent<Button>();
        if (button) {
            button.onClick.AddListener(LoadNextScene);
        }
    }

    public void LoadNextScene() {
        // The coroutine runs on this component, so it stops if this object is disabled or
        // destroyed before it finishes.
        StartCoroutine(Loading());
    }

    IEnumerator Loading() {
        if (shouldWaitOneFrame) {
            yield return null; // wait one frame
        }

        if (OnGoingToNavigateSceneEvent != null) {
            OnGoingToNavigateSceneEvent.Invoke();
        }

        // In Single mode the current scenes, this navigator included, are unloaded, which is why
        // listeners are notified beforehand.
        SceneManager.LoadScene(nextScene, loadSceneMode);

        yield return null;
    }
}
