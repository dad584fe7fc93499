using UnityEngine;

/// <summary>
/// A character dropped onto another plays the interaction that CharInteractionsMap gives for the pair.
/// </summary>
[RequireComponent(typeof(Draggable))]
public class Character : MonoBehaviour {
    [SerializeField]
    private string characterName;
    [Tooltip("CharacterInteractionsAsset.asset from Assets/Data")]
    [SerializeField]
    private CharInteractionsMap interactionsMap;

    public string GetName() {
        return characterName;
    }

    void Awake() {
        Draggable.OnAnyDraggedEndEvent += OnAnyDropped;
    }

    void OnDestroy() {
        Draggable.OnAnyDraggedEndEvent -= OnAnyDropped;
    }

    void OnAnyDropped(Draggable dropped) {
        if (dropped.gameObject != gameObject) {
            return;
        }
        var body = GetComponent<Collider2D>();
        foreach (var other in FindObjectsOfType<Character>()) {
            if (other != this && body.IsTouching(other.GetComponent<Collider2D>())) {
                var trigger = interactionsMap.GetTrigger(this, other);
                if (trigger != null) {
                    GetComponent<Animator>().SetTrigger(trigger);
                }
                return;
            }
        }
    }
}
