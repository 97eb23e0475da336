// Stand-in for the match-3 engine library's helpers (library not available): Utils and the list,
// transform and vector extensions, in the namespaces the scripts import them from.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore
{
    public static class Utils
    {
        public static readonly Side[] straightSides = { Side.Up, Side.Right, Side.Down, Side.Left };

        /// <summary>The non-abstract classes deriving from T (in the game's assembly).</summary>
        public static IEnumerable<Type> FindInheritorTypes<T>()
        {
            return typeof(T).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(T)) && !t.IsAbstract);
        }

        /// <summary>A random item, default when there is none.</summary>
        public static T GetRandom<T>(this IList<T> list)
        {
            return list == null || list.Count == 0 ? default(T) : list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static T GetAndRemoveRandomItem<T>(this List<T> list)
        {
            if (list.Count == 0) return default(T);
            int index = UnityEngine.Random.Range(0, list.Count);
            T item = list[index];
            list.RemoveAt(index);
            return item;
        }

        /// <summary>The item with the greatest value, default when there is none.</summary>
        public static T GetMax<T>(this IEnumerable<T> items, Func<T, float> value)
        {
            T best = default(T);
            float max = float.MinValue;
            foreach (T item in items)
            {
                float v = value(item);
                if (v > max)
                {
                    max = v;
                    best = item;
                }
            }
            return best;
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items.ToList()) action(item);
        }

        public static bool Contains<T>(this List<T> list, Func<T, bool> match)
        {
            return list.Any(match);
        }

        public static Vector3 Scale(this Vector3 v, float x, float y, float z)
        {
            return new Vector3(v.x * x, v.y * y, v.z * z);
        }
    }
}

namespace Solsalor.GameCore
{
    public static class Utils
    {
        /// <summary>A random item, default when there is none.</summary>
        public static T GetRandom<T>(this IList<T> list)
        {
            return Yurowm.GameCore.Utils.GetRandom(list);
        }

        /// <summary>Back to the parent's origin, no rotation, unit scale.</summary>
        public static void Reset(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
    }
}
