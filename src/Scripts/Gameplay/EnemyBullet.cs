/*
 * Handles an enemy projectile trigger: it damages a Player and plays a sound there, and it is
 * destroyed on a Player or on the Bullet, BulletFF, Solid or Door layers. Other colliders pass
 * through.
 */
using UnityEngine;

public class EnemyBullet : MonoBehaviour
{
    [SerializeField]
    private float Damage;
    [SerializeField]
    private AudioClip PlayerSplatSound;

    private int bullet;
    private int bulletFF;
    private int solid;
    private int door;

    void Awake()
    {
        // Layer indices are resolved once; NameToLayer returns -1 for an unknown name, which
        // matches no collider's layer.
        bullet = LayerMask.NameToLayer("Bullet");
        bulletFF = LayerMask.NameToLayer("BulletFF");
        solid = LayerMask.NameToLayer("Solid");
        door = LayerMask.NameToLayer("Door");
    }


    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.TryGetComponent<Player>(out var player))
        {
            player.Hurt(Damage);
            SFXManager.CreateSound(other.transform.position,
                PlayerSplatSound).Play();
            Destroy(gameObject);
        }

        var layer = other.gameObject.layer;
        if (layer == bullet || layer == bulletFF || layer == solid ||
            layer == door)
        {
            Destroy(gameObject);
        }
    }
}
