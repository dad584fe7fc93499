/*
 * Serializable section record; its string list starts empty rather than null.
 */
using System.Collections.Generic;

[System.Serializable]
public class LockedSectionData {
    public string sectionId;
    public List<string> itemsRefs = new List<string>();
}
