using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rebuilds the scene's Ref objects from saved GameData.
/// </summary>
public class GameFabricator : MonoBehaviour {
    public IEnumerator Fabricate(GameData gameData, Dictionary<string, string> prefabLocationMap) {
        foreach (var r in FindObjectsOfType<Ref>(true)) {
            Destroy(r.gameObject);
        }

        // Destroyed objects read as null only from the next frame on.
        yield return null;

        var objectsById = new Dictionary<string, GameObject>();
        foreach (var objectData in gameData.objects) {
            string path;
            GameObject prefab = null;
            if (prefabLocationMap.TryGetValue(objectData.prefabName, out path)) {
                prefab = Resources.Load<GameObject>(path);
            }
            if (prefab == null) {
                Debug.LogErrorFormat("No prefab found for '{0}'", objectData.prefabName);
                continue;
            }
            var go = Instantiate(prefab, objectData.position, Quaternion.identity);
            go.name = prefab.name;
            go.GetComponent<Ref>().id = objectData.id;
            go.SetActive(objectData.active);
            objectsById[objectData.id] = go;
        }

        foreach (var lockedSection in FindObjectsOfType<LockedSection>()) {
            var sectionData = gameData.lockedSections.Find(s => s.sectionId == lockedSection.GetSectionId());
            if (sectionData != null) {
                lockedSection.DeserializeRefs(sectionData, id => objectsById.ContainsKey(id) ? objectsById[id] : null);
            }
        }
    }
}
