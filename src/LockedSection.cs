/*
 * Hides a set of scene items behind a purchasable lock and shows them once the section counts as
 * unlocked, judged by a plain flag or by the Purchaser singleton. Initialize caches the items'
 * draggables and snap points, then applies the current state; Purchaser re-runs CheckLockedState
 * when a matching purchase completes. Unlocking fires the configured interactions, shows the
 * items, raises foreground sprites to the foreground sorting layer and removes the lock object.
 * Serialize and DeserializeRefs save and restore the item list as Ref ids.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class LockedSection : MonoBehaviour {
    // Statics
    public static List<LockedSection> allLockedSections = new List<LockedSection>();
    /// <summary>
    /// Trigger set on this object's Animator when a section is unlocked as new.
    /// </summary>
    private static readonly string UnlockSectionTrigger = "UnlockSection";

    // Public Fields
    public string allSectionsId;

    // Private Exposed to inspector Fields
    [Tooltip("Name of this Section")]
    [SerializeField]
    private string sectionName;
    [Tooltip("Product ID of this Section")]
    [SerializeField]
    private string sectionId;
    [Tooltip("Should this section retain it's unlock state on locked?")]
    [SerializeField]
    private bool lockOnStart;
    [Tooltip("IAP Flow GameObject in the main UI Canvas")]
    [SerializeField]
    private IAPFlow iapFlow;
    [Tooltip("Unlock button for this section")]
    [SerializeField]
    private Button unlockButton;
    [Tooltip("Items that should be hidden in this Locked Section")]
    [SerializeField]
    private List<GameObject> items;
    [Tooltip("Foreground Items that shouldn't be hidden in this Locked Section")]
    [SerializeField]
    private List<SpriteRenderer> foregroundItems;
    [Tooltip("The audio clip to play for the 'Call Grownup' Overlay")]
    [SerializeField]
    private AudioClip callGrownupClip;
    [Tooltip("The audio clip to play when the Section is unlocked")]
    [SerializeField]
    private AudioClip sectionUnlockedClip;
    [Tooltip("The audio clip to play for the 'Oops' Overlay")]
    [SerializeField]
    private AudioClip oopsClip;
    [Tooltip("The interactions to execute when this Locked Section is unlocked")]
    [SerializeField]
    private InteractionList onUnlockInteractions;

    // Privates
    private Animator animator;
    /// <summary>
    /// Filled by Initialize: draggables only from the item roots, but snap points from each item's
    /// whole child hierarchy.
    /// </summary>
    private List<Draggable> lockedDraggables = new List<Draggable>();
    private List<SnapPoint> lockedSnapPoints = new List<SnapPoint>();

    // Unlock state settings
    public bool defaultUnlocked = true;
    /// <summary>
    /// When true, IsUnlocked ignores defaultUnlocked and asks Purchaser, which also reports true
    /// once the all-products item is owned.
    /// </summary>
    public bool checkUnlockFromPurchaser = false;

    /** Properties (as Fields) **/

    public bool IsUnlocked {
        get {
            if (checkUnlockFromPurchaser) {
                return Purchaser.Instance.IsPurchased(sectionId);
            } else {
                return defaultUnlocked;
            }
        }
    }

    /** Functions **/

    void Awake() {
        // Paired with the removal in OnDestroy, so the shared list only holds sections that still
        // exist; Purchaser finds sections here by id.
        allLockedSections.Add(this);
        animator = GetComponent<Animator>();
    }

    void OnDestroy() {
        allLockedSections.Remove(this);
    }

    /// <summary>
    /// Caches from the current items, so it should run after DeserializeRefs. A second call appends
    /// the same entries again.
    /// </summary>
    public void Initialize() {
        // Cache locked draggables so they can be stabilized when this gets unlocked.
        foreach (GameObject item in items) {
            if (item == null) {
                continue;
            }
            var draggable = item.GetComponent<Draggable>();
            if (draggable) {
                lockedDraggables.Add(draggable);
            }
            var snapPoints = item.GetComponentsInChildren<SnapPoint>();
            if (snapPoints.Length > 0) {
                lockedSnapPoints.AddRange(snapPoints);
            }
        }

        // An already-owned section unlocks right here and its lock object is destroyed.
        CheckLockedState();
    }

    public void CheckLockedState() {
        if (IsUnlocked) {
            Unlock();
        } else {
            // While locked, items are deactivated and foreground sprites are pushed back to the
            // static background layer.
            SetItemsActiveState(false);
            SetForegroundItemsSortingLayer(World.StaticBGSortingLayer);
        }
    }

    public void InitiateIAPFlow() {
        if (!IsUnlocked) {
            // Stays disabled until Reset re-enables it, so the flow cannot be started again while
            // it is open.
            unlockButton.enabled = false;
            iapFlow.Initiate(this);
        }
    }

    /// <summary>
    /// Interactions run before the items are reactivated.
    /// </summary>
    public void Unlock(bool isNew = false) {
        onUnlockInteractions.InvokeAll();

        SetItemsActiveState(true);
        SetForegroundItemsSortingLayer(World.ForegroundSortingLayer);

        foreach (var draggable in lockedDraggables) {
            draggable.Stabilize(false);
        }

        // Sections owned at load pass false and vanish at once. A new unlock with an Animator
        // plays the animation and leaves destruction to OnUnlockAnimationComplete; without an
        // Animator it is destroyed at once.
        if (!isNew) {
            Destroy(gameObject);
        } else if (animator) {
            // Newly unlocked: play the unlock animation before removing the lock
            animator.SetTrigger(UnlockSectionTrigger);
        } else {
            Destroy(gameObject);
        }

        // Destroy is deferred to the end of the frame, so sectionName is still readable here.
        Debug.Log(sectionName + " Unlocked");
    }

    public void Reset() {
        unlockButton.enabled = true;
    }

    private void OnUnlockAnimationComplete() {
        Destroy(gameObject);
    }

    void SetItemsActiveState(bool activeState) {
        foreach (var item in items) {
            // Destroyed objects compare equal to null and are skipped.
            if (item == null) {
                continue;
            }
            item.SetActive(activeState);
        }
    }

    void SetForegroundItemsSortingLayer(string sortingLayer) {
        foreach (var item in foregroundItems) {
            item.sortingLayerName = sortingLayer;
        }
    }

    public string GetSectionName() {
        return sectionName;
    }

    public string GetSectionId() {
        return sectionId;
    }

    public AudioClip GetCallGrownupAudioClip() {
        return callGrownupClip;
    }

    public AudioClip GetSectionUnlockedClip() {
        return sectionUnlockedClip;
    }

    public AudioClip GetOopsAudioClip() {
        return oopsClip;
    }

    public LockedSectionData Serialize() {
        LockedSectionData data = new LockedSectionData();
        foreach (var item in items) {
            if (item == null) {
                continue;
            }
            // Items without a Ref are not saved. EnsureID runs before GetID so that each saved
            // item has an id.
            Ref r = item.GetComponent<Ref>();
            if (r != null) {
                r.EnsureID();
                data.itemsRefs.Add(r.GetID());
            }
        }
        return data;
    }

    /// <summary>
    /// Keeps the surviving non-null items and appends whatever getObjForRef returns for each saved
    /// id. A null it returns stays in the list and is skipped later by the null checks. An item
    /// both still listed and saved appears twice.
    /// </summary>
    public void DeserializeRefs(LockedSectionData data, System.Func<string, GameObject> getObjForRef) {
        List<GameObject> newItems = new List<GameObject>();
        // first only pull nulls out of original list
        foreach (var item in items) {
            if (item != null) {
                newItems.Add(item);
            }
        }
        // then add all refs from our data
        foreach (string id in data.itemsRefs) {
            GameObject newItem = getObjForRef(id);
            newItems.Add(newItem);
        }
        // finally set the list to this new list
        items = newItems;
    }

    /// <summary>
    /// Returns the live list, so changes made by callers alter this section's items.
    /// </summary>
    public List<GameObject> GetLockedItems() {
        return items;
    }

    public List<SnapPoint> GetSnapPoints() {
        return lockedSnapPoints;
    }
}
