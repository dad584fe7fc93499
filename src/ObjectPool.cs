/*
 * Pools instances of a prefab and hands out their T component. Initialize fills Available once
 * with poolSize entries. GetNextAvailable moves one entry into InUse, creating a new instance when
 * none are free. Retire moves it back and raises OnRetiredEvent.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool<T> : MonoBehaviour {
    public delegate void OnRetiredEventHandler(T component);
    public event OnRetiredEventHandler OnRetiredEvent;

    protected List<T> Available;
    protected List<T> InUse;

    [SerializeField]
    protected int poolSize;
    [SerializeField]
    protected GameObject prefab;
    [SerializeField]
    protected GameObject parent;

    protected bool hasInitialized;

    protected virtual void Awake() {
        Initialize();
    }

    protected void Initialize() {
        if (!hasInitialized) {
            Available = new List<T>();
            InUse = new List<T>();

            int containedPoolSize = poolSize;
            // if the prefab is also a part of the pool
            if (prefab.transform.parent == parent.transform) {
                containedPoolSize -= 1;
                Available.Add(prefab.GetComponent<T>());
            }

            for (int i = 0; i < containedPoolSize; i++) {
                Available.Add(CreateComponent());
            }

            hasInitialized = true;
        }
    }

    protected virtual T CreateComponent() {
        GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        go.name = prefab.name; // remove goofy '(Clone)'
        go.transform.parent = parent.transform;
        return go.GetComponent<T>();
    }

    public virtual T GetNextAvailable() {
        // Make sure object pool is initialized. Probably not required, but handles edge cases if prefab has
        // GetNextAvailable() called before it has awoken.
        Initialize();

        T component;
        if (Available.Count == 0) {
            // The pool grows past poolSize instead of failing when everything is in use.
            component = CreateComponent();
        } else {
            // Taken from the front while Retire appends at the back, so free objects are reused in
            // the order they were returned.
            component = Available[0];
            Available.RemoveAt(0);
        }
        InUse.Add(component);
        return component;
    }

    public virtual void Retire(T component) {
        // Available gains the component even if it was never handed out; retiring it twice adds it
        // twice.
        InUse.Remove(component);
        Available.Add(component);

        // Call event handlers
        if (OnRetiredEvent != null) {
            OnRetiredEvent(component);
        }
    }
}
