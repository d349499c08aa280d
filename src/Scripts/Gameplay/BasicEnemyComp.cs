/*
 * Drives one enemy through a state delegate that FixedUpdate invokes every physics step. It starts
 * in UpdateIdle and switches to UpdatePursue once a player within viewDistance is VisibleToAi and
 * not hidden behind Solid or Door colliders. Pursuit starts AttackRoutine when the player is
 * within commenceAttackDistance, and it halts inside pursueCutoffDistance while an attack is
 * possible. Otherwise it moves straight at the player when the path is clear, or follows
 * EnemyNavmesh.NextGo. Hit lowers health and FixedUpdate calls Die once health is at or below
 * zero, after which dead_ stops updates and aborts a pending attack. Direction and Velocity are
 * public so EnemyBody can read them.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

[SelectionBase]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(CircleCollider2D))]
public class BasicEnemyComp : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    private float viewDistance;
    [SerializeField]
    private float speed;
    [SerializeField]
    private float commenceAttackDistance;
    [SerializeField]
    private float pursueCutoffDistance;
    [SerializeField]
    private float preAttackDelay;
    [SerializeField]
    private float postAttackDelay;
    [SerializeField]
    private float attackDistance;
    [SerializeField]
    private float damage;
    [SerializeField]
    private ValueBar healthBar;
    [SerializeField]
    private float maxHealth;
    [SerializeField]
    private float massiveDamageAmount;
    [SerializeField]
    private float massiveDamageProb;
    [SerializeField]
    private bool shoot;
    [SerializeField]
    private float shootForce;
    [SerializeField]
    private EnemyBullet bullet;
    [SerializeField]
    private ParticleSystem BloodSplat;
    [SerializeField]
    private float BulletRadius;

    public UnityEvent OnDamage;
    public UnityEvent<Vector3> OnHugeDamage;
    public UnityEvent OnAggro;
    public UnityEvent OnDeath;
    public UnityEvent OnAttack;

    public Vector3 Direction;
    public Vector3 Velocity;

    /// <summary>
    /// The current behaviour, UpdateIdle or UpdatePursue, invoked once per FixedUpdate.
    /// </summary>
    private Action state_;
    private LayerMask blockersMask_;

    private Rigidbody2D rigidbody_;
    private CircleCollider2D collider_;
    private LayerMask playerMask_;
    private LayerMask visBlockersMask_;
    private float massiveDamageCounter_;
    private float health_;
    private bool attacking_ = false;
    private bool dead_ = false;
    private float colliderRadius_;

    /// <summary>
    /// Runs one attack: it faces the player, fires OnAttack, waits preAttackDelay, then shoots a
    /// bullet or hurts a player still within attackDistance. It keeps attacking_ set through
    /// postAttackDelay so UpdatePursue starts no overlapping attack.
    /// </summary>
    IEnumerator AttackRoutine()
    {
        if (attacking_)
        {
            yield return null;
        }

        attacking_ = true;
        var player = CheckCirclePlayer(transform.position,
            commenceAttackDistance);
        // The aim is fixed before the wind-up, so a shot flies along this direction even if the
        // player has moved.
        Direction = (player.transform.position - transform.position)
            .normalized;
        OnAttack.Invoke();
        yield return new WaitForSeconds(preAttackDelay);
        if (dead_)
        {
            yield break;
        }

        // The player must still be within attackDistance after the wind-up; if not, the attack is
        // lost but the cooldown still applies.
        var newPlayer = CheckCirclePlayer(transform.position, attackDistance);
        if (newPlayer == null)
        {
            yield return new WaitForSeconds(postAttackDelay);
            attacking_ = false;
            yield break;
        }

        if (shoot)
        {
            var inst = Instantiate(bullet, transform.position,
                Quaternion.identity);
            var rb = inst.GetComponent<Rigidbody2D>();
            rb.AddForce(Direction * shootForce, ForceMode2D.Impulse);
        }
        else
        {
            newPlayer.Hurt(damage);
        }

        yield return new WaitForSeconds(postAttackDelay);
        attacking_ = false;
    }


    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, viewDistance);
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, pursueCutoffDistance);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, commenceAttackDistance);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attackDistance);
    }

    void Awake()
    {
        state_ = UpdateIdle;
        rigidbody_ = GetComponent<Rigidbody2D>();
        collider_ = GetComponent<CircleCollider2D>();
        blockersMask_ = LayerMask.GetMask("Solid");
        visBlockersMask_ = LayerMask.GetMask("Solid", "Door");
        playerMask_ = LayerMask.GetMask("Player");
        colliderRadius_ = collider_.radius;
        health_ = maxHealth;
        Direction = UnityEngine.Random.onUnitSphere;
        massiveDamageCounter_ = massiveDamageAmount;
        // UpdateHealthBar makes the bar visible, so it is hidden again here; the first Hit shows
        // it.
        UpdateHealthBar();
        healthBar.SetVisible(false);
    }

    void UpdateHealthBar()
    {
        healthBar.SetVisible(true);
        healthBar.SetValue(health_ / maxHealth);
    }

    /// <summary>
    /// Each hit subtracts dam from both health and the huge-damage counter, which grants one roll
    /// against massiveDamageProb for each full massiveDamageAmount crossed. For example, with
    /// amount 10 and counter 10, a hit of 25 leaves -15, which loops to -5 and then 5, giving two
    /// rolls. massiveDamageAmount must be positive or the loop never ends. Death is left to
    /// FixedUpdate.
    /// </summary>
    public void Hit(float dam, Vector2 hitPoint, Vector2 direction)
    {
        OnDamage.Invoke();
        health_ -= dam;
        massiveDamageCounter_ -= dam;
        Instantiate(BloodSplat, transform.position, Quaternion.Euler(0, 0,
            Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg));
        while (massiveDamageCounter_ <= 0)
        {
            massiveDamageCounter_ += massiveDamageAmount;
            if (UnityEngine.Random.Range(0f, 1f) <= massiveDamageProb)
            {
                OnHugeDamage.Invoke(direction.normalized * dam);
            }
        }

        UpdateHealthBar();
    }

    bool HasNoLineOfSight(Vector2 start, Vector2 end)
    {
        return Physics2D.Linecast(start, end, visBlockersMask_).transform !=
               null;
    }

    bool CheckShootBlockers(Vector2 start, Vector2 end, int mask)
    {
        var diff = end - start;
        var hit = Physics2D.CircleCast(start, BulletRadius, diff.normalized,
            diff.magnitude, mask);

        return hit.collider != null;
    }

    /// <summary>
    /// Returns the Player on one overlapping collider of the Player layer, or null when none
    /// overlaps or that collider has no Player component.
    /// </summary>
    Player CheckCirclePlayer(Vector2 position, float distance)
    {
        var collider = Physics2D.OverlapCircle(position, distance, playerMask_);
        return collider == null
            ? null
            : collider.TryGetComponent(out Player player)
                ? player
                : null;
    }

    void UpdateIdle()
    {
        var player = CheckCirclePlayer(transform.position, viewDistance);
        // Aggro needs all three conditions: in range, VisibleToAi, and a Linecast free of Solid
        // and Door colliders.
        if (player == null || !player.VisibleToAi ||
            HasNoLineOfSight(transform.position, player.transform.position))
        {
            return;
        }

        state_ = UpdatePursue;
        OnAggro.Invoke();
        UpdatePursue();
    }

    void UpdatePursue()
    {
        Vector2 position = transform.position;
        var playerForAttack = CheckCirclePlayer(position,
            commenceAttackDistance);
        if (playerForAttack != null && !attacking_)
        {
            // A shooter whose bullet-sized cast toward the player hits Solid or Door does not
            // attack. Clearing playerForAttack keeps the cutoff below from halting it, so it keeps
            // closing in.
            if (shoot && CheckShootBlockers(transform.position,
                    playerForAttack.transform.position, visBlockersMask_))
            {
                playerForAttack = null;
            }
            else
            {
                StartCoroutine(AttackRoutine());
            }
        }

        var player = CheckCirclePlayer(position, viewDistance);
        // Compares squared distances; for example, a cutoff of 2 stops the enemy when the squared
        // distance is under 4, that is, within 2 units.
        if (playerForAttack != null &&
            ((Vector2)player.transform.position - position).sqrMagnitude
            < pursueCutoffDistance * pursueCutoffDistance)
        {
            Velocity = Vector3.zero;
            return;
        }

        Vector2 target;
        // Moves straight at the player only when a cast with the enemy's own collider radius meets
        // no Solid collider; Door colliders are not in this mask.
        if (player != null &&
            Physics2D.CircleCast(position,
                colliderRadius_,
                (Vector2)player.transform.position - position,
                ((Vector2)player.transform.position - position).magnitude,
                blockersMask_).collider == null)
        {
            target = player.transform.position;
        }
        else
        {
            target = EnemyNavmesh.Instance.NextGo(transform.position);
        }

        Vector2 toTarget = target - position;
        // Within 0.01 units of the target the enemy stands still, which avoids normalizing a
        // near-zero vector.
        if (toTarget.magnitude > 0.01f)
        {
            Direction = toTarget.normalized;
            Velocity = Direction * speed;
        }
        else
        {
            Direction = Vector2.zero;
            Velocity = Vector2.zero;
        }

        rigidbody_.MovePosition(transform.position +
                                Velocity * Time.deltaTime);
    }

    private void Die()
    {
        collider_.enabled = false;
        OnDeath.Invoke();
        healthBar.SetVisible(false);
        dead_ = true;
    }

    void FixedUpdate()
    {
        if (dead_)
        {
            return;
        }

        // The state runs before the health check, so a lethal Hit takes effect at the next physics
        // step.
        state_.Invoke();
        if (health_ <= 0)
        {
            Die();
        }
    }
}
