/*
 * Scales its GameObject once on Awake by scaleFactor, when the screen's width-to-height ratio
 * reaches thresholdAspectRatio.
 */
using UnityEngine;

public class AspectRatioScaler : MonoBehaviour
{
    [SerializeField]
    [Tooltip("For aspect ratios greater than or equal to this threshold, this GameObject will be rescaled by the specofied scale factor")]
    private float thresholdAspectRatio = 2;

    [SerializeField] private float scaleFactor = 1;

    private void Awake()
    {
        // The cast avoids integer division: 2436 by 1125 gives about 2.17, which passes the
        // default threshold of 2.
        float currentAspectRatio = (float)Screen.width / Screen.height;

        if (currentAspectRatio >= thresholdAspectRatio)
            transform.localScale *= scaleFactor;
    }
}
