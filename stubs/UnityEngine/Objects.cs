// A plain stand-in for the Unity engine: objects, components, behaviours, attributes and events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed_;

        public string name;

        // Copies the original's object with its components, and wakes the copy.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation,
            Transform parent = null) where T : Object
        {
            // Only the object's own components are copied, by shallow member copy; child objects
            // are left out, unlike Unity, which clones the whole hierarchy.
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copy = new GameObject(source.name) { layer = source.layer };
            copy.transform.parent = parent;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var component in source.components_)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components_.Add(clone);
            }

            Scene.Broadcast("Awake", copy.components_.ToArray());
            return (T)(original is GameObject ? copy : (Object)copy.GetComponent(original.GetType()));
        }

        /// <summary>
        /// Destruction happens at once here; Unity destroys at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj.destroyed_)
            {
                return;
            }

            if (obj is Component component)
            {
                component.gameObject.components_.Remove(component);
                Scene.Send(component, "OnDestroy");
                component.destroyed_ = true;
                return;
            }

            var gameObject = (GameObject)obj;
            gameObject.destroyed_ = true;
            Scene.objects_.Remove(gameObject);
            foreach (var child in Scene.objects_.Where(o => o.transform.parent == gameObject.transform)
                         .Concat<Object>(gameObject.components_).ToArray())
            {
                Destroy(child);
            }
        }

        /// <summary>
        /// Only components are searched, so asking for GameObject finds nothing, unlike Unity.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Scene.objects_.SelectMany(o => o.components_).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components_ = [];

        public int layer;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            // The transform is kept out of components_, so GetComponent<Transform>() gives null
            // here, where Unity returns the transform.
            transform = new Transform { gameObject = this };
            Scene.objects_.Add(this);
        }

        public T GetComponent<T>() => components_.OfType<T>().FirstOrDefault();

        internal Component GetComponent(Type type) => components_.FirstOrDefault(type.IsInstanceOfType);

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!required.type.IsAbstract && GetComponent(required.type) == null)
                {
                    AddComponent(required.type);
                }
            }

            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            // Serialized events exist as soon as their component does.
            foreach (var field in Scene.Fields(type)
                         .Where(f => typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)))
            {
                field.SetValue(component, Activator.CreateInstance(field.FieldType));
            }

            components_.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        internal bool started_;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    }

    public class Transform : Component
    {
        Vector3 local_;

        /// <summary>
        /// Assigning parent keeps the stored offset, so the world position jumps; Unity keeps the
        /// world position.
        /// </summary>
        public Transform parent;
        public Quaternion rotation;

        public Vector3 position
        {
            // Parent rotation and scale are ignored; Unity applies both.
            get => parent == null ? local_ : parent.position + local_;
            set => local_ = parent == null ? value : value - parent.position;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => Scene.Resume(this, routine);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            StartCoroutine(Repeat(methodName, time, repeatRate));

        IEnumerator Repeat(string methodName, float time, float repeatRate)
        {
            for (var wait = time; ; wait = repeatRate)
            {
                yield return new WaitForSeconds(wait);
                Scene.Send(this, methodName);
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type) => this.type = type;
    }

    public class SelectionBase : Attribute { }

    public class ExecuteInEditMode : Attribute { }

    public class SerializeField : Attribute { }

    public class Header : Attribute
    {
        public Header(string header) { }
    }
}

namespace UnityEngine.Events
{
    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        Action listeners_;

        public void AddListener(Action call) => listeners_ += call;
        public void RemoveListener(Action call) => listeners_ -= call;
        public void Invoke() => listeners_?.Invoke();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        Action<T0> listeners_;

        public void AddListener(Action<T0> call) => listeners_ += call;
        public void Invoke(T0 arg0) => listeners_?.Invoke(arg0);
    }
}
