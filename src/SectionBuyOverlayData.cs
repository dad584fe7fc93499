/*
 * Serializable inspector entry pairing a section name with its buy overlay and price text.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SectionBuyOverlayData {
    public string sectionName;
    public GameObject buyOverlay;
    public Text priceText;
}
