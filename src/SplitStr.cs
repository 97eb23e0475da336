using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A list written in a dialogue's data as one comma-separated text, e.g. "2, 5, 7". Entries are
/// trimmed; an empty or missing text holds none. A comma inside braces belongs to its entry, so a
/// list of JSON objects such as rewards reads {"SC":100,"HC":5},{"SC":50}.
/// </summary>
[Serializable]
public class SplitStr
{
    public string text = "";

    private string[] Parts
    {
        get
        {
            if (string.IsNullOrEmpty(text))
            {
                return new string[0];
            }
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || (text[i] == ',' && depth == 0))
                {
                    parts.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
                else if (text[i] == '{')
                {
                    depth++;
                }
                else if (text[i] == '}')
                {
                    depth--;
                }
            }
            return parts.ToArray();
        }
    }

    public int count
    {
        get { return Parts.Length; }
    }

    public string this[int index]
    {
        get { return Parts[index]; }
    }

    public List<int> GetInts()
    {
        return Parts.Select(int.Parse).ToList();
    }
}
