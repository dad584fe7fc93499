using UnityEngine;

/// <summary>
/// A snappable fits a snap point when it lists the point's channel. Compared by reference.
/// </summary>
public class SnapChannel : ScriptableObject {
}
