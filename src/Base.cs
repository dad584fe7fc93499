using UnityEngine;

/// <summary>
/// How far each edge of the object lies from its position, so it can be kept inside the world.
/// </summary>
public class Base : MonoBehaviour {
    public float TopEdgeOffset;
    public float BottomEdgeOffset;
    public float LeftEdgeOffset;
    public float RightEdgeOffset;
}
