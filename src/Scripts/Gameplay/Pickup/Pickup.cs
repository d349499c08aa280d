/*
 * On a Player entering its trigger, calls the subclass's OnPickup and destroys itself only when
 * that returns true, so a refused pickup remains for later.
 */
using UnityEngine;

public abstract class Pickup : MonoBehaviour
{
    protected abstract bool OnPickup(Player player);

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.TryGetComponent<Player>(out var player))
        {
            return;
        }

        if (OnPickup(player))
        {
            Destroy(gameObject);
        }
    }
}
