using UnityEngine;

/// <summary>
/// Data asset generated from the Airtable snap channels table.
/// </summary>
public class SnapChannelList : ScriptableObject {
}
