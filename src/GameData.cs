using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameData {
    [System.Serializable]
    public class ObjectData {
        public string id;
        public string prefabName;
        public Vector3 position;
        public bool active;
    }

    public string version;
    public List<ObjectData> objects = new List<ObjectData>();
    public List<LockedSectionData> lockedSections = new List<LockedSectionData>();

    public System.Version GetVersion() {
        return new System.Version(version);
    }
}
