/*
 * Opens a configured URL, or a separate iOS or Android link when platform-specific URLs are
 * enabled.
 */
using UnityEngine;

public class Hyperlink : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Use different URLs for Android and iOS")]
    bool usePlatformSpecificURLs = false;
    [SerializeField]
    string url;
    [SerializeField]
    string androidURL;
    [SerializeField]
    string iOSURL;

    public void Open()
    {
        if (!usePlatformSpecificURLs)
            Application.OpenURL(url);
        else
            Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? iOSURL : androidURL);
    }

    public bool UsesPlatformSpecificURL()
    {
        return usePlatformSpecificURLs;
    }
}
