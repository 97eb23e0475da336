using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers on Unity and system types, used across the game.
/// </summary>
public static class ExtensionMethods
{
    private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Adds the action as a click listener; with removeOld the button's earlier listeners go
    /// first, so the action becomes the only one. A null action adds nothing.
    /// </summary>
    public static void AddClickListener(this Button button, Action action, bool removeOld = false)
    {
        if (removeOld)
        {
            button.onClick.RemoveAllListeners();
        }
        if (action != null)
        {
            button.onClick.AddListener(action.Invoke);
        }
    }

    public static void RemoveAllListeners(this Button button)
    {
        button.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// The object's own active flag (activeSelf).
    /// </summary>
    public static bool IsActive(this GameObject gameObject)
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// False for the all-zero default colour, which stands for "no colour set".
    /// </summary>
    public static bool HasValue(this Color color)
    {
        return color.r != 0f || color.g != 0f || color.b != 0f || color.a != 0f;
    }

    public static Color WithAlpha(this Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }

    public static Vector3 WithX(this Vector3 vector, float x)
    {
        return new Vector3(x, vector.y, vector.z);
    }

    public static Vector2 WithX(this Vector2 vector, float x)
    {
        return new Vector2(x, vector.y);
    }

    public static Vector3 WithZ(this Vector3 vector, float z)
    {
        return new Vector3(vector.x, vector.y, z);
    }

    public static Vector3 SetPositionX(this Vector3 vector, float x)
    {
        return new Vector3(x, vector.y, vector.z);
    }

    public static Vector3 SetPositionY(this Vector3 vector, float y)
    {
        return new Vector3(vector.x, y, vector.z);
    }

    public static Vector3 SetPositionZ(this Vector3 vector, float z)
    {
        return new Vector3(vector.x, vector.y, z);
    }

    /// <summary>
    /// The vector moved by the given amounts.
    /// </summary>
    public static Vector3 Add(this Vector3 vector, float x = 0f, float y = 0f, float z = 0f)
    {
        return new Vector3(vector.x + x, vector.y + y, vector.z + z);
    }

    /// <summary>
    /// Divides axis by axis.
    /// </summary>
    public static Vector3 DiffEveryAxis(this Vector3 vector, Vector3 divisor)
    {
        return new Vector3(vector.x / divisor.x, vector.y / divisor.y, vector.z / divisor.z);
    }

    /// <summary>
    /// Maps the value from the range from1..to1 onto from2..to2, e.g. 0.5 from 0..1 onto 0..0.8
    /// gives 0.4.
    /// </summary>
    public static float Remap(this float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }

    public static void DestroyAllChildren(this Transform transform)
    {
        foreach (Transform child in transform)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// The first descendant with that name, searched depth first, or null.
    /// </summary>
    public static Transform FindChildRecursively(this Transform transform, string name)
    {
        foreach (Transform child in transform)
        {
            if (child.name == name)
            {
                return child;
            }
            Transform found = child.FindChildRecursively(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static T GetRandomItem<T>(this IList<T> items)
    {
        return items[UnityEngine.Random.Range(0, items.Count)];
    }

    /// <summary>
    /// The value under the key, or defaultValue when the key is missing.
    /// </summary>
    public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
    {
        TValue value;
        return dictionary.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static void AddIfNotExists<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
    {
        if (!dictionary.ContainsKey(key))
        {
            dictionary.Add(key, value);
        }
    }

    /// <summary>
    /// Adds the amount to the key's value, starting from 0 for a new key.
    /// </summary>
    public static void AddToValueOrCreate<TKey>(this Dictionary<TKey, int> dictionary, TKey key, int amount)
    {
        int value;
        dictionary.TryGetValue(key, out value);
        dictionary[key] = value + amount;
    }

    /// <summary>
    /// A new dictionary with the same entries.
    /// </summary>
    public static Dictionary<TKey, TValue> Clone<TKey, TValue>(this Dictionary<TKey, TValue> dictionary)
    {
        return new Dictionary<TKey, TValue>(dictionary);
    }

    /// <summary>
    /// An independent copy, made by a JSON round trip.
    /// </summary>
    public static T DeepCopy<T>(this T source)
    {
        return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
    }

    public static DateTime AddADay(this DateTime date)
    {
        return date.AddDays(1);
    }

    public static DateTime SubtractADay(this DateTime date)
    {
        return date.AddDays(-1);
    }

    /// <summary>
    /// Unix time in seconds.
    /// </summary>
    public static double ConvertToTimestamp(this DateTime date)
    {
        return (date.ToUniversalTime() - epoch).TotalSeconds;
    }
}
