// The host's part of this plain stand-in for the Unity engine, not Unity's API: the one scene of the
// process, its fixed-step loop, and what the editor does (inspector fields, layer names, selection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Scene
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public |
                                     BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> objects_ = [];

        static readonly List<(MonoBehaviour owner, IEnumerator routine, int due)> coroutines_ = [];
        static HashSet<(CircleCollider2D, CircleCollider2D)> contacts_ = [];
        static int step_;
        static bool awake_;

        // Layer names by index, as in Unity's settings.
        public static string[] layers = ["Default"];

        public static void Clear()
        {
            objects_.ToList().ForEach(Object.Destroy);
            coroutines_.Clear();
            contacts_.Clear();
            awake_ = false;
        }

        // An object outside the scene, to be instantiated.
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            objects_.Remove(prefab);
            return prefab;
        }

        // Sets a serialized field as the inspector does.
        public static void Set(Component component, string field, object value) =>
            Fields(component.GetType()).First(f => f.Name == field).SetValue(component, value);

        // Draws the selected object's gizmos into Gizmos.drawn.
        public static void DrawGizmos(GameObject selected)
        {
            Gizmos.drawn.Clear();
            SendAll(selected, "OnDrawGizmosSelected");
        }

        public static void Run(float seconds)
        {
            for (var i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--)
            {
                Step();
            }
        }

        static void Step()
        {
            if (!awake_)
            {
                awake_ = true;
                Broadcast("OnValidate", Object.FindObjectsOfType<MonoBehaviour>());
                Broadcast("Awake", Object.FindObjectsOfType<MonoBehaviour>());
            }

            var behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            // Start runs here once for each behaviour not yet started, enabled or not, whereas
            // Unity starts a script only once it is enabled.
            foreach (var behaviour in behaviours.Where(b => !b.started_))
            {
                behaviour.started_ = true;
                Send(behaviour, "Start");
            }

            Broadcast("FixedUpdate", behaviours.Where(b => b.enabled));
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                var position = (Vector2)body.transform.position;
                // Bodies only move by their velocity or to a pending target, with no gravity or
                // collision response, unlike Unity's physics.
                body.transform.position = body.target_ ?? position + body.velocity * Time.deltaTime;
                body.target_ = null;
            }

            // Both objects hear of two colliders, a trigger among them, that start or stop overlapping.
            var colliders = Object.FindObjectsOfType<CircleCollider2D>().Where(c => c.enabled).ToArray();
            var contacts = colliders.SelectMany((a, i) => colliders.Skip(i + 1).Select(b => (a, b)))
                .Where(p => (p.a.isTrigger || p.b.isTrigger) &&
                            (p.a.GetComponent<Rigidbody2D>() ?? p.b.GetComponent<Rigidbody2D>()) != null &&
                            (p.a.transform.position - p.b.transform.position).magnitude < p.a.radius + p.b.radius)
                .ToHashSet();
            var (entered, left) = (contacts.Except(contacts_).ToArray(), contacts_.Except(contacts).ToArray());
            contacts_ = contacts;
            foreach (var (pairs, message) in new[] { (entered, "OnTriggerEnter2D"), (left, "OnTriggerExit2D") })
            {
                foreach (var (a, b) in pairs)
                {
                    SendAll(a.gameObject, message, b);
                    SendAll(b.gameObject, message, a);
                }
            }

            foreach (var coroutine in coroutines_.Where(c => c.due <= step_).ToArray())
            {
                coroutines_.Remove(coroutine);
                if (!coroutine.owner.destroyed_)
                {
                    Resume(coroutine.owner, coroutine.routine);
                }
            }

            step_++;
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                // WaitForSeconds is rounded to whole fixed steps and any other yield waits one
                // step, whereas in Unity yield null and WaitForSeconds resume after Update each
                // frame.
                var wait = routine.Current is WaitForSeconds w ? (int)Math.Round(w.seconds / Time.deltaTime) : 1;
                coroutines_.Add((owner, routine, step_ + wait));
            }
        }

        internal static void SendAll(GameObject gameObject, string message, params object[] args) =>
            Broadcast(message, gameObject.components_.ToArray(), args);

        internal static void Broadcast(string message, IEnumerable<Component> components, params object[] args)
        {
            foreach (var component in components)
            {
                Send(component, message, args);
            }
        }

        // Calls the named method, private or public, as Unity's messages do.
        internal static void Send(Component component, string message, params object[] args)
        {
            for (var type = component.GetType(); type != null && !component.destroyed_; type = type.BaseType)
            {
                var method = type.GetMethod(message, Members);
                if (method != null)
                {
                    method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
                    return;
                }
            }
        }

        internal static IEnumerable<FieldInfo> Fields(Type type) =>
            type == null ? Enumerable.Empty<FieldInfo>() : type.GetFields(Members).Concat(Fields(type.BaseType));
    }
}
