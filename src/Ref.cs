using UnityEngine;

/// <summary>
/// Marks an object that is saved with the scene, under an id that outlives the object.
/// </summary>
public class Ref : MonoBehaviour {
    public string id;

    public void EnsureID() {
        if (string.IsNullOrEmpty(id)) {
            id = ID.GenerateAlphanumeric();
        }
    }

    public string GetID() {
        return id;
    }
}
