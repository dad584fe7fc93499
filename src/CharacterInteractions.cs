using UnityEngine;

/// <summary>
/// Sheet data generated from the Airtable character interactions table: one row per pair.
/// </summary>
public class CharacterInteractions : ScriptableObject {
    [System.Serializable]
    public class Row {
        public string Charactera;
        public string Characterb;
        public string Triggera;
    }

    public Row[] dataArray;
}
