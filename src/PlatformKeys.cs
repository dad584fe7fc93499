/*
 * Asset holding one inspector-set key string per platform, returned unchanged by its two getters.
 */
using UnityEngine;

public class PlatformKeys : ScriptableObject {
    [SerializeField]
    private string iOSKey;
    [SerializeField]
    private string androidKey;

    public string GetiOSKey() {
        return iOSKey;
    }

    public string GetAndroidKey() {
        return androidKey;
    }
}
