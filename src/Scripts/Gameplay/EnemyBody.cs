/*
 * Animates an enemy's legs and head from its BasicEnemyComp. It listens to OnAttack and OnDeath,
 * and each physics step it copies Velocity into the leg speed and walking flags and rotates the
 * body to follow Direction.
 */
using UnityEngine;

public class EnemyBody : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private BasicEnemyComp parent;
    [SerializeField]
    private Animator legsAnimator;
    [SerializeField]
    private Animator headAnimator;

    private const float WalkingCutoff = 0.1f;
    [Header("Settings")]
    [SerializeField]
    private float AnimationSpeedCoefficient;

    private static readonly int Speed = Animator.StringToHash("speed");
    private static readonly int IsWalking = Animator.StringToHash("isWalking");
    private static readonly int Aggressive = Animator.StringToHash("aggresive");
    private static readonly int Attack = Animator.StringToHash("attack");
    private static readonly int IsDead = Animator.StringToHash("isDead");

    private bool dead_;

    private void Awake()
    {
        parent.OnAttack.AddListener(AttackEvent);
        parent.OnDeath.AddListener(DeathEvent);
    }

    private void OnDestroy()
    {
        parent.OnAttack.RemoveListener(AttackEvent);
        parent.OnDeath.RemoveListener(DeathEvent);
    }

    private void DeathEvent()
    {
        // Once dead, FixedUpdate stops updating, which leaves the last rotation and parameters in
        // place.
        dead_ = true;
        legsAnimator.SetBool(IsDead, true);
        headAnimator.SetBool(IsDead, true);
    }

    private void AttackEvent()
    {
        headAnimator.SetTrigger(Attack);
    }

    void FixedUpdate()
    {
        if (dead_)
        {
            return;
        }

        var speed = parent.Velocity.magnitude;
        // The angle is offset by pi, so the body is turned a half-turn from Direction; for
        // example, Direction (1,0) gives 180 degrees.
        var rotation = Mathf.Atan2(parent.Direction.y, parent.Direction.x)
                       + Mathf.PI;

        legsAnimator.SetFloat(Speed, speed * AnimationSpeedCoefficient);
        // Speeds below WalkingCutoff (0.1) count as standing, and the head's aggressive flag
        // follows the same speed test.
        legsAnimator.SetBool(IsWalking, speed >= WalkingCutoff);
        headAnimator.SetBool(Aggressive, speed >= WalkingCutoff);
        transform.rotation =
            Quaternion.Euler(0, 0, rotation * Mathf.Rad2Deg);
    }
}
