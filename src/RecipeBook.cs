/*
 * Asset whose inspector list becomes the public name-to-path dictionary only when
 * InitializeRecipes runs; until then prefabLocationData is null.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecipeBook : ScriptableObject {
    [System.Serializable]
    public class PrefabLocation {
        public string prefabName;
        [Tooltip("The path of the prefab under a Resources folder")]
        public string path;
    }

    [SerializeField]
    private List<PrefabLocation> prefabLocations;

    /// <summary>
    /// Prefab name to its path under Resources, built by InitializeRecipes.
    /// </summary>
    public Dictionary<string, string> prefabLocationData;

    public void InitializeRecipes() {
        prefabLocationData = new Dictionary<string, string>();
        foreach (var location in prefabLocations) {
            // Uses the indexer, not Add, so a repeated prefab name keeps its last path instead of
            // throwing.
            prefabLocationData[location.prefabName] = location.path;
        }
    }
}
