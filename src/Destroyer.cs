/*
 * Each physics step a collider overlaps this object, asks its Destroyable to destroy itself and,
 * on success, fires the animator trigger; Animate logs an error instead when Awake found no
 * Animator.
 */
using UnityEngine;

[RequireComponent(typeof(Base))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Collider2D))]
[DisallowMultipleComponent]
public class Destroyer : MonoBehaviour {
    private static readonly string OnDestroyedTrigger = "OnDestroyedSomething";
    private Animator animator;

    private void Awake() {
        animator = GetComponent<Animator>();
    }

    private void OnTriggerStay2D(Collider2D collision) {
        Destroyable destroyableObject = collision.gameObject.GetComponent<Destroyable>();

        // Animates only when DestroyDestroyable returns true; a missing Destroyable or a false
        // result plays nothing.
        if(destroyableObject && destroyableObject.DestroyDestroyable()) {
            Animate();
        }
    }

    public void Animate() {
        if(animator) {
            animator.SetTrigger(OnDestroyedTrigger);
        } else {
            Debug.LogErrorFormat("{0}: This looks like it's an old prefab. No animator found.", name);
        }
    }
}
