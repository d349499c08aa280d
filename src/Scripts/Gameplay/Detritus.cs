/*
 * Breaks a static decoration piece: it hides its own sprite and spawns a BrokenDetritus through
 * DetritusManager, passing on the sprite, a force and its larger dimension.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Detritus : MonoBehaviour
{
    SpriteRenderer sprite_;
    float size_;

    void Awake()
    {
        sprite_ = GetComponent<SpriteRenderer>();
        var size = sprite_.size;
        size_ = Mathf.Max(size.x, size.y);
    }

    public BrokenDetritus Break(Vector3 force)
    {
        // A piece that is already hidden returns null, so each piece breaks only once.
        if (!sprite_.enabled)
        {
            return null;
        }
        sprite_.enabled = false;
        var broken = DetritusManager.SpawnBrokenDetritus(transform.position,
            transform.rotation);
        broken.Set(sprite_.sprite, force, size_);
        return broken;
    }
}
