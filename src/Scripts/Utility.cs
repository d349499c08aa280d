/*
 * Helpers that shuffle a list in place and turn an angle into a unit vector.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Utility
{
    public static void Shuffle<T>(IList<T> list)
    {
        for (var i = list.Count - 1; i > 0; i--)
        {
            // The integer Range excludes its top, so i + 1 lets j equal i.
            var j = Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }

    public static Vector2 AngleToVector2(float radians)
    {
        return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
    }
}
