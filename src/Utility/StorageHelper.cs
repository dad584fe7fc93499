/*
 * A key that was never set reads as the default, and any stored int other than 0 reads true, so 2
 * gives true. Save flushes PlayerPrefs to storage.
 */
using UnityEngine;

namespace Utility {
    /// <summary>
    /// Booleans kept in PlayerPrefs as 1 or 0.
    /// </summary>
    public static class StorageHelper {
        public static bool GetBool(string key, bool defaultValue) {
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) != 0 : defaultValue;
        }

        public static void SetBool(string key, bool value) {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public static void Save() {
            PlayerPrefs.Save();
        }
    }
}
