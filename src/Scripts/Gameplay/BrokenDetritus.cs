/*
 * Turns a piece of debris into a physics body: Set gives it a sprite, sizes its circle collider
 * from the given size, and launches it with an impulse.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(CircleCollider2D))]
public class BrokenDetritus : MonoBehaviour
{
    Rigidbody2D rigidbody_;
    SpriteRenderer sprite_;
    CircleCollider2D collider_;

    void Awake()
    {
        rigidbody_ = GetComponent<Rigidbody2D>();
        sprite_ = GetComponent<SpriteRenderer>();
        collider_ = GetComponent<CircleCollider2D>();
    }

    public void Set(Sprite sprite, Vector3 force, float size)
    {
        sprite_.sprite = sprite;
        // size is a full width, so the radius is half of it; for example, size 0.8 gives radius
        // 0.4.
        collider_.radius = size * 0.5f;
        rigidbody_.AddForce(force, ForceMode2D.Impulse);
    }
}
