/*
 * Turns the rows of a CharacterInteractions asset into a lookup from a first character name and a
 * second character name to a trigger string, then answers lookups for pairs of Character objects.
 * Initialize must run before GetTrigger, because the map is only created there.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharInteractionsMap : ScriptableObject {
    public Dictionary<string, Dictionary<string, string>> interactionsMap;
    [Tooltip("CharacterInteractionsAsset.asset from Assets/Data")]
    public CharacterInteractions characterInteractions;

    public void Initialize() {
        interactionsMap = new Dictionary<string, Dictionary<string, string>>();
        for (int i = 0; i < characterInteractions.dataArray.Length; i++) {
            string charA = characterInteractions.dataArray [i].Charactera;
            if (!interactionsMap.ContainsKey (charA)) {
                interactionsMap.Add (charA, new Dictionary<string, string> ());
            }
            string charB = characterInteractions.dataArray [i].Characterb;
            string trigger = characterInteractions.dataArray [i].Triggera;
            // Pairs are directional: Cat then Dog and Dog then Cat are separate entries. A
            // repeated pair makes Dictionary.Add throw ArgumentException.
            interactionsMap [charA].Add (charB, trigger);
        }
    }

    public string GetTrigger(Character characterA, Character characterB) {
        var charAName = characterA.GetName ();
        var charBName = characterB.GetName ();
        if (interactionsMap.ContainsKey (charAName) && interactionsMap [charAName].ContainsKey (charBName)) {
            var trigger = interactionsMap [charAName] [charBName];
            // For Cat, Dog and trigger Jump this logs "Cat + Dog => Cat:Jump"; an unknown pair
            // logs an error and returns null.
            var result = string.Format("{0} + {1} => {0}:{2}", charAName, charBName, trigger);
            Debug.Log (result);
            return trigger;
        } else {
            var message = string.Format("{0} + {1} => {0}:????", charAName, charBName);
            Debug.LogError (message);
            return null;
        }
    }
}
