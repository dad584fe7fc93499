/*
 * Switches between an ON image and an OFF image by activating one and deactivating the other;
 * SetState or ToggleState changes the state.
 */
using UnityEngine;
using UnityEngine.UI;

public class Toggle : MonoBehaviour
{
    [Tooltip("The image to display when the Toggle is ON")]
    public Image OnImage;
    [Tooltip("The image to display when the Toggle is OFF")]
    public Image OffImage;

    private bool isOn;

    private void Awake()
    {
        // isOn starts false, so the OFF image shows until SetState changes it.
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        OnImage.gameObject.SetActive(isOn);
        OffImage.gameObject.SetActive(!isOn);
    }

    public void SetState(bool shouldBeOn)
    {
        isOn = shouldBeOn;
        UpdateDisplay();
    }

    public void ToggleState()
    {
        SetState(!isOn);
    }
}
