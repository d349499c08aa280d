// A plain stand-in for the Unity engine: the math types that the game's scripts use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);

        public static Vector2 zero => default;
        public float sqrMagnitude => x * x + y * y;
        public float magnitude => MathF.Sqrt(sqrMagnitude);
        public Vector2 normalized => magnitude > 0 ? this * (1 / magnitude) : zero;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 zero => default;
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) =>
            new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Vector3Int
    {
        public int x, y, z;

        public Vector3Int(int x, int y, int z = 0) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3Int zero => default;

        public static Vector3Int operator +(Vector3Int a, Vector3Int b) =>
            new Vector3Int(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3Int operator -(Vector3Int a, Vector3Int b) =>
            new Vector3Int(a.x - b.x, a.y - b.y, a.z - b.z);

        public static implicit operator Vector3(Vector3Int v) => new Vector3(v.x, v.y, v.z);
    }

    public struct BoundsInt
    {
        public Vector3Int position, size;

        public BoundsInt(Vector3Int position, Vector3Int size) =>
            (this.position, this.size) = (position, size);

        public int xMin => position.x;
        public int xMax => position.x + size.x;
        public int yMin => position.y;
        public int yMax => position.y + size.y;

        public IEnumerable<Vector3Int> allPositionsWithin
        {
            get
            {
                var (from, width) = (position, size.x);
                // Only size.z is ignored: a bounds of depth 0 still yields width × height cells at
                // position.z, whereas Unity yields none.
                return Enumerable.Range(0, width * size.y).Select(i => from + new Vector3Int(i % width, i / width));
            }
        }
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity => default;

        /// <summary>
        /// The angles are kept exactly as given; Unity's eulerAngles reads them back wrapped into 0
        /// to 360.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) =>
            (this.r, this.g, this.b, this.a) = (r, g, b, a);

        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        /// <summary>
        /// Pure (1, 1, 0) here; Unity's yellow is (1, 0.92, 0.016).
        /// </summary>
        public static Color yellow => new Color(1, 1, 0);
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Rad2Deg = 180 / PI;

        public static float Max(float a, float b) => MathF.Max(a, b);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    }

    public static class Random
    {
        static readonly System.Random random_ = new System.Random();

        public static float Range(float min, float max) =>
            min + (float)random_.NextDouble() * (max - min);

        public static int Range(int min, int max) => random_.Next(min, max);

        public static Vector3 onUnitSphere
        {
            get
            {
                var (z, angle) = (Range(-1f, 1f), Range(0, 2 * MathF.PI));
                var r = MathF.Sqrt(1 - z * z);
                return new Vector3(r * MathF.Cos(angle), r * MathF.Sin(angle), z);
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every step lasts a fixed 0.02 s in this stub, unlike Unity, where deltaTime is the real
        /// frame time.
        /// </summary>
        public static float deltaTime => 0.02f;
    }
}
