/*
 * Writes true to every storage key listed in the inspector each time the component wakes.
 */
using UnityEngine;
using Utility;

public class CompatibilityMigrater : MonoBehaviour {
    [SerializeField]
    private string[] keysToSetTrue;

    void Awake() {
        foreach (var key in keysToSetTrue)
        {
            StorageHelper.SetBool(key, true);
        }
    }
}
