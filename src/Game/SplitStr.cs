using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A list written in a dialogue's data as one comma-separated text, e.g. "2, 5, 7". Entries are
/// trimmed; an empty or missing text holds none.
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
            return text.Split(',').Select(part => part.Trim()).ToArray();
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
