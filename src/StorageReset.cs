/*
 * Deletes each listed PlayerPrefs key when ResetStorage is called; other stored keys stay.
 */
using System.Collections.Generic;
using UnityEngine;

public class StorageReset : MonoBehaviour
{
    [Tooltip("The PlayerPrefs keys to delete")]
    [SerializeField] private List<string> keysToDelete;
    public void ResetStorage()
    {
        foreach (string key in keysToDelete)
        {
            PlayerPrefs.DeleteKey(key);
        }
    }
}
