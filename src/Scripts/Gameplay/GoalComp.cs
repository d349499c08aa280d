/*
 * Calls WinCondition on any Player entering this trigger; other colliders are ignored.
 */
using UnityEngine;

public class GoalComp : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.TryGetComponent<Player>(out var player))
        {
            return;
        }

        player.WinCondition();
    }
}
