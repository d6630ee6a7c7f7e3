using System;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game
{
    public static class Utils
    {
        /// <summary>
        /// Folder of the streaming assets (the game's shipped data files).
        /// </summary>
        public static string streamAssets { get { return Application.streamingAssetsPath; } }

        /// <summary>
        /// Random int from min to max, max included.
        /// </summary>
        public static int RandomRange(int min, int max)
        {
            // Unity's int Range excludes max, and the +1 includes it. Example: RandomRange(1, 3)
            // gives 1, 2 or 3.
            return UnityEngine.Random.Range(min, max + 1);
        }

        public static float RandomRange(float min, float max)
        {
            // The float Range already includes both ends.
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>
        /// Direct children of the transform, inactive ones included.
        /// </summary>
        public static List<GameObject> ToList(Transform t)
        {
            var list = new List<GameObject>();
            for (int i = 0; i < t.childCount; i++)
                list.Add(t.GetChild(i).gameObject);
            return list;
        }

        public static List<T> ToList<T>(Transform t) where T : Component
        {
            var list = new List<T>();
            for (int i = 0; i < t.childCount; i++)
            {
                // Only direct children are checked. Children without T are skipped, and only the
                // first T on each child is taken.
                T c = t.GetChild(i).GetComponent<T>();
                if (c != null)
                    list.Add(c);
            }
            return list;
        }

        /// <summary>
        /// Is the point inside the rectangle of the two corners a and b (any order).
        /// </summary>
        public static bool IsPointInRectangle(Vector2 a, Vector2 b, Vector2 p)
        {
            return p.x >= Mathf.Min(a.x, b.x) && p.x <= Mathf.Max(a.x, b.x) && p.y >= Mathf.Min(a.y, b.y) && p.y <= Mathf.Max(a.y, b.y);
        }

        public static bool AreLineSegmentsCrossing(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
        {
            float d1 = Cross(b2 - b1, a1 - b1), d2 = Cross(b2 - b1, a2 - b1);
            float d3 = Cross(a2 - a1, b1 - a1), d4 = Cross(a2 - a1, b2 - a1);
            // A strict test. Segments that only touch or lie on one line count as not crossing,
            // because a zero cross product fails every comparison.
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }

        static float Cross(Vector2 a, Vector2 b)
        {
            // The z part of the 3D cross product. It is positive when b turns counter-clockwise
            // from a. Example: (1,0)×(0,1) = 1.
            return a.x * b.y - a.y * b.x;
        }

        /// <summary>
        /// The point of the line (through linePoint, along the normalized direction) nearest to p.
        /// </summary>
        public static Vector2 ProjectPointOnLine(Vector2 linePoint, Vector2 lineDirection, Vector2 p)
        {
            // lineDirection must have length 1, otherwise the offset is scaled by its squared
            // length.
            return linePoint + lineDirection * Vector2.Dot(p - linePoint, lineDirection);
        }

        public static string GetStringFromBytes(byte[] bytes)
        {
            // Base64, the reverse of GetBytesArray.
            return Convert.ToBase64String(bytes);
        }

        public static byte[] GetBytesArray(string str)
        {
            return Convert.FromBase64String(str);
        }
    }
}
