// A plain stand-in for the Unity engine: 2D bodies, circle colliders and the queries the scripts make.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Impulse
    }

    public class Rigidbody2D : Component
    {
        internal Vector2? target_;

        public Vector2 velocity;

        public void MovePosition(Vector2 position) => target_ = position;

        /// <summary>
        /// The force is added straight to the velocity whatever the mode, as an impulse would for a
        /// body of mass 1; the stub has no mass.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Transform transform => collider?.transform;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => Array.IndexOf(Scene.layers, layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Sum(n => 1 << NameToLayer(n));
    }

    public static class Physics2D
    {
        /// <summary>
        /// Only enabled circle colliders take part, so other Collider2D kinds are never found,
        /// unlike in Unity.
        /// </summary>
        static CircleCollider2D[] Colliders(int layerMask) =>
            Object.FindObjectsOfType<CircleCollider2D>()
                .Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0).ToArray();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Colliders(layerMask).FirstOrDefault(c =>
                (point - (Vector2)c.transform.position).magnitude <= radius + c.radius);

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) =>
            CircleCast(start, 0, end - start, (end - start).magnitude, layerMask);

        // The nearest collider that the moving circle touches.
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction,
            float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            direction = direction.normalized;
            foreach (var c in Colliders(layerMask))
            {
                var offset = origin - (Vector2)c.transform.position;
                var reach = radius + c.radius;
                var along = offset.x * direction.x + offset.y * direction.y;
                var rest = along * along - offset.sqrMagnitude + reach * reach;
                var t = offset.sqrMagnitude <= reach * reach ? 0 : -along - MathF.Sqrt(rest);
                if (rest >= 0 && t >= 0 && t <= distance)
                {
                    distance = t;
                    hit.collider = c;
                }
            }

            return hit;
        }
    }
}
