/*
 * Provides small shared helpers: an in-place random shuffle of any list, and Vector2 extensions
 * for component-wise division and for turning a Vector2 into a Vector3.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RenriRio
{
    public static class Helpers
    {
        private static readonly System.Random Random = new System.Random();

        public static void Shuffle<T>(IList<T> list)
        {
            // This is a Fisher–Yates shuffle: each index i, from the end down to 1, swaps with a
            // random j in 0..i, so every order is equally likely. Lists of zero or one item are
            // left unchanged.
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Next(i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }

        public static Vector2 Div(this Vector2 a, Vector2 b)
        {
            return new Vector2(a.x / b.x, a.y / b.y);
        }

        public static Vector3 ToVector3(this Vector2 v, float z)
        {
            return new Vector3(v.x, v.y, z);
        }
    }
}
