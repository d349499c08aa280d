/*
 * Gives amount of ammo of the given type unless that type is already at or above its maximum, in
 * which case the pickup stays.
 */
using UnityEngine;

public class AmmoPickup : Pickup
{
    [SerializeField]
    string type;
    [SerializeField]
    int amount;

    protected override bool OnPickup(Player player)
    {
        if (player.GetAmmo(type) >= player.GetMaxAmmo(type))
        {
            return false;
        }

        player.GainAmmo(type, amount);
        return true;
    }
}
