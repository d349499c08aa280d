/*
 * Opens a door through its Animator's "open" bool while at least one collider is inside its
 * trigger, unless the door is locked. Amount counts trigger enters minus exits.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(DoorColorUtil))]
public class DoorComp : MonoBehaviour
{
    private Animator animator_;
    private DoorColorUtil colorUtil_;
    private int amount_;
    private bool locked_;

    [SerializeField]
    private bool locked;
    [SerializeField]
    private Collider2D block;

    private int Amount
    {
        get { return amount_; }
        set
        {
            amount_ = value;
            // Every change of the count re-evaluates the bool; for example, two overlapping
            // colliders keep the door open until both have left.
            animator_.SetBool(Open, amount_ > 0 && !locked_);
        }
    }

    /// <summary>
    /// Removes the blocking collider and resamples EnemyNavmesh so enemies can path through; the
    /// open bool is refreshed only at the next trigger event.
    /// </summary>
    public void Unlock()
    {
        if (!locked_)
        {
            return;
        }

        Destroy(block);
        locked_ = false;
        EnemyNavmesh.Instance.UpdateSensor();
    }

    void Awake()
    {
        animator_ = GetComponent<Animator>();
        colorUtil_ = GetComponent<DoorColorUtil>();
        locked_ = locked;
        // Doors that start unlocked discard their blocker object in Awake.
        if (!locked_ && block != null)
        {
            Destroy(block.gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Amount++;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        Amount--;
    }

    private static readonly int Open = Animator.StringToHash("open");

    private Color unlockedColor = new Color(1, 1, 1, 0);
}
