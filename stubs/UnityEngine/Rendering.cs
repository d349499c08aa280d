// A plain stand-in for the Unity engine: rendering, sound and animation are not rebuilt; these
// types hold what the scripts set, for the host to read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class ParticleSystem : Component { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Vector2 size;
        public Color color = new Color(1, 1, 1);
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;

        public void Play() => isPlaying = true;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> values_ = [];
        readonly Dictionary<int, string> events_ = [];

        /// <summary>
        /// .NET randomises string hashes per process, so ids differ between runs; Unity's hashes
        /// are fixed.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();

        public void SetBool(int id, bool value) => values_[id] = value ? 1 : 0;
        public void SetFloat(int id, float value) => values_[id] = value;
        public bool GetBool(string name) => GetFloat(name) != 0;
        public float GetFloat(string name) => values_.GetValueOrDefault(StringToHash(name));

        public void SetTrigger(int id)
        {
            values_[id] = 1;
            if (events_.TryGetValue(id, out var method))
            {
                Scene.SendAll(gameObject, method);
            }
        }

        // The host's part: an animation event, sent when the trigger is set.
        public void AddEvent(string trigger, string method) => events_[StringToHash(trigger)] = method;
    }

    public static class Gizmos
    {
        // The host's part: what was drawn.
        public static readonly List<(Color color, Vector3 from, Vector3 to, float radius)> drawn = [];

        public static Color color;

        public static void DrawWireSphere(Vector3 center, float radius) =>
            drawn.Add((color, center, center, radius));

        public static void DrawLine(Vector3 from, Vector3 to) => drawn.Add((color, from, to, 0));
    }
}

namespace UnityEngine.Tilemaps
{
    // Cells of size 1 from the origin.
    public class Tilemap : Component
    {
        // The host's part: the painted area.
        public BoundsInt cellBounds;

        public Vector3 CellToWorld(Vector3Int cell) => cell;

        public Vector3Int WorldToCell(Vector3 position) =>
            new Vector3Int((int)System.MathF.Floor(position.x), (int)System.MathF.Floor(position.y));
    }
}
