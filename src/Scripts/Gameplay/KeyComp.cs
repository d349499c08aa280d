/*
 * Handles a collectible key: when a Player enters its trigger, it gives the player its
 * DoorColorUtil color, fires OnPickup, disables its collider so the key cannot be taken twice, and
 * starts the pickup animation.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(DoorColorUtil))]
[SelectionBase]
public class KeyComp : MonoBehaviour
{
    public UnityEvent OnPickup;

    Collider2D collider_;
    Animator animator_;
    DoorColorUtil util_;

    void Awake()
    {
        collider_ = GetComponent<Collider2D>();
        animator_ = GetComponent<Animator>();
        util_ = GetComponent<DoorColorUtil>();
    }
    
    /// <summary>
    /// Destroys the parent GameObject together with this key, so the key needs a parent.
    /// </summary>
    public void AnimEnd()
    {
        Destroy(transform.parent.gameObject);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.gameObject.TryGetComponent<Player>(out var player))
        {
            return;
        }

        player.AddKey(util_.GetColor());
        OnPickup.Invoke();
        collider_.enabled = false;
        animator_.SetTrigger(PickupTrigger);
    }

    private static readonly int PickupTrigger =
        Animator.StringToHash("pickup");
}
