/*
 * Once, when the component wakes, writes the prefix followed by the application version into every
 * assigned UI Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayVersion : MonoBehaviour {

    [Tooltip("The Texts to display the version on")]
    [SerializeField]
    private Text[] texts;
    [Tooltip("The prefix to the version")]
    [SerializeField]
    private string prefix = "v";

    private void Awake() {
        foreach (var text in texts) {
            text.text = string.Format("{0}{1}", prefix, Application.version);
        }
    }
}
