/*
 * Builds a GameData from every Ref, inactive ones included, and from each LockedSection on an
 * active object. It then writes the whole GameData as JSON in one call that replaces any earlier
 * save. ResetData deletes the file, so the next read returns null.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Saves the scene's Ref objects and locked sections to a file under persistentDataPath, and reads it
/// back.
/// </summary>
public class GameSerializer : MonoBehaviour {
    [SerializeField]
    private string fileName = "game.json";

    private string FilePath {
        get {
            return Path.Combine(Application.persistentDataPath, fileName);
        }
    }

    public void SaveSceneAsGameData() {
        var gameData = new GameData();
        gameData.version = Application.version;
        // EnsureID comes first, so a Ref saved for the first time gets an id, which stays on it
        // for later saves.
        foreach (var r in FindObjectsOfType<Ref>(true)) {
            r.EnsureID();
            gameData.objects.Add(new GameData.ObjectData {
                id = r.GetID(),
                prefabName = r.gameObject.name,
                position = r.transform.position,
                active = r.gameObject.activeSelf
            });
        }
        foreach (var lockedSection in FindObjectsOfType<LockedSection>()) {
            var sectionData = lockedSection.Serialize();
            // Set after Serialize, so it overrides any sectionId the section wrote itself.
            sectionData.sectionId = lockedSection.GetSectionId();
            gameData.lockedSections.Add(sectionData);
        }
        File.WriteAllText(FilePath, JsonUtility.ToJson(gameData));
        Debug.Log("Game saved to " + FilePath);
    }

    /// <summary>
    /// Null when there is no save or it cannot be read.
    /// </summary>
    public GameData DeserializeGameData() {
        if (!File.Exists(FilePath)) {
            return null;
        }
        try {
            var gameData = JsonUtility.FromJson<GameData>(File.ReadAllText(FilePath));
            // This call is inside the try, so an exception from GetVersion also counts the save as
            // unreadable and returns null.
            gameData.GetVersion();
            return gameData;
        } catch (System.Exception e) {
            Debug.LogWarning("The save could not be read: " + e.Message);
            return null;
        }
    }

    public void ResetData() {
        File.Delete(FilePath);
    }
}
