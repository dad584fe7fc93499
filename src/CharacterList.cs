using UnityEngine;

public class CharacterList : MonoBehaviour {
    /// <summary>
    /// Looks among the characters in the scene now, so characters rebuilt from a save are found.
    /// </summary>
    public Character GetCharacterByName(string characterName) {
        foreach (var character in FindObjectsOfType<Character>()) {
            if (character.GetName() == characterName) {
                return character;
            }
        }
        return null;
    }
}
