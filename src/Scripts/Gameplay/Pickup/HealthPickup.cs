/*
 * Heals the player by amount unless health is already at or above maximum, in which case the
 * pickup stays.
 */
using UnityEngine;

public class HealthPickup : Pickup
{
    [SerializeField]
    float amount;

    protected override bool OnPickup(Player player)
    {
        if (player.Health >= player.MaxHealth)
        {
            return false;
        }
        player.Heal(amount);
        return true;
    }
}
