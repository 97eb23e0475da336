using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// Text helpers: string checks, splitting, JSON reading, and printing a collection.
/// </summary>
public static class StringExtensions
{
    public static bool IsNullOrEmpty(this string text)
    {
        return string.IsNullOrEmpty(text);
    }

    public static bool IsNOTNullOrEmpty(this string text)
    {
        return !string.IsNullOrEmpty(text);
    }

    /// <summary>
    /// True for null, empty, or only white space.
    /// </summary>
    public static bool IsNullOrEmptyAfterTrimmed(this string text)
    {
        return text == null || text.Trim().Length == 0;
    }

    public static List<string> SplitToList(this string text, char separator)
    {
        return text.Split(separator).ToList();
    }

    /// <summary>
    /// Reads the text as JSON.
    /// </summary>
    public static T Deserialize<T>(this string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>
    /// The items joined with the separator, e.g. "1, 2, 3".
    /// </summary>
    public static string ToStringPretty<T>(this IEnumerable<T> items, string separator = ", ")
    {
        return string.Join(separator, items);
    }
}
