using UnityEngine;

/// <summary>
/// Data asset generated from the Airtable assets table.
/// </summary>
public class AssetList : ScriptableObject {
}
