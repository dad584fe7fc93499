/*
 * Stores a tagged value for Unity serialization, where type says which of the four value fields
 * applies.
 */
using UnityEngine;

[System.Serializable]
public class Argument : Object
{
    public enum Type { Bool, String, Int, Object }

    /// <summary>
    /// Nothing links type to the value fields, so setting a value leaves type unchanged.
    /// </summary>
    [SerializeField] public Type type;
    [SerializeField] public bool boolValue;
    [SerializeField] public string stringValue;
    [SerializeField] public int intValue;
    [SerializeField] public Object objectReferenceValue;

    /// <summary>
    /// Each Is property only compares type and never inspects the stored value.
    /// </summary>
    public bool IsBool => type == Type.Bool;
    public bool IsString => type == Type.String;
    public bool IsInt => type == Type.Int;
    public bool IsObject => type == Type.Object;
}
