// Stand-in for the match-3 engine library's small value types (library not available): sides, grid
// positions, colours, modes, hit reasons, ranges and the ContentSelector attribute.
using System;
using System.Collections.Generic;
using Yurowm.GameCore;

public enum Side { Up, UpRight, Right, DownRight, Down, DownLeft, Left, UpLeft }

public static class SideExtensions
{
    public static bool IsStraight(this Side side)
    {
        return side == Side.Up || side == Side.Right || side == Side.Down || side == Side.Left;
    }

    /// <summary>Grid step of a side; y grows downwards (row 0 is the top row of the level file).</summary>
    public static Int2 ToInt2(this Side side)
    {
        switch (side)
        {
            case Side.Up: return new Int2(0, -1);
            case Side.UpRight: return new Int2(1, -1);
            case Side.Right: return new Int2(1, 0);
            case Side.DownRight: return new Int2(1, 1);
            case Side.Down: return new Int2(0, 1);
            case Side.DownLeft: return new Int2(-1, 1);
            case Side.Left: return new Int2(-1, 0);
            default: return new Int2(-1, -1);
        }
    }
}

[Serializable]
public struct Int2 : IEquatable<Int2>
{
    public int x;
    public int y;

    public Int2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static Int2 operator +(Int2 a, Int2 b) { return new Int2(a.x + b.x, a.y + b.y); }
    public static bool operator ==(Int2 a, Int2 b) { return a.x == b.x && a.y == b.y; }
    public static bool operator !=(Int2 a, Int2 b) { return !(a == b); }
    public bool Equals(Int2 other) { return this == other; }
    public override bool Equals(object obj) { return obj is Int2 && this == (Int2)obj; }
    public override int GetHashCode() { return x * 10007 + y; }
    public override string ToString() { return "(" + x + ", " + y + ")"; }

    /// <summary>Reads "(x, y)" as ToString writes it, or plain "x,y".</summary>
    public static Int2 Parse(string text)
    {
        string[] parts = text.Trim().Trim('(', ')').Split(',');
        return new Int2(int.Parse(parts[0].Trim()), int.Parse(parts[1].Trim()));
    }
}

public static class Int2Extensions
{
    /// <summary>Steps between two cells moving only straight (Manhattan distance).</summary>
    public static int FourSideDistanceTo(this Int2 a, Int2 b)
    {
        return Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y);
    }
}

/// <summary>The chip colours first (they match), then the values that never match.</summary>
public enum ItemColor { Red, Green, Blue, Yellow, Purple, Orange, Pink, Uncolored = 100, Unknown, Dust }

public static class ItemColorUtils
{
    /// <summary>A colour chips are made in (one that matches), not Uncolored, Unknown or Dust.</summary>
    public static bool IsPhysicalColor(ItemColor color)
    {
        return color < ItemColor.Uncolored;
    }
}

public enum PlayingMode { Wait, Gravity, Shuffle, Swap, Finished }

public enum HitReason { Unknown, Matching, Explosion, Booster }

public class HitContext
{
    public HitReason reason;

    public HitContext(HitReason reason)
    {
        this.reason = reason;
    }
}

/// <summary>Matches counted during one move: the value before and after the latest match.</summary>
public class HitCounter
{
    public int oldValue;
    public int newValue;
}

public enum ReactionType { Move }

/// <summary>A reaction yields Gravity to have the board fall and refill after it.</summary>
public enum ReactionResult { Gravity }

public enum PreviewType { Current, Achieved, Collected }

/// <summary>Marks a field that holds a content prefab: the content library fills it (filtered by type).</summary>
[AttributeUsage(AttributeTargets.Field)]
public class ContentSelector : Attribute
{
    public Type filter;

    public ContentSelector() { }

    public ContentSelector(Type filter)
    {
        this.filter = filter;
    }
}

public static class BigObjectHelper
{
    public static IEnumerator<Int2> Shape2x2()
    {
        for (int y = 0; y < 2; y++)
            for (int x = 0; x < 2; x++)
                yield return new Int2(x, y);
    }

    public static IEnumerator<Int2> Shape3x3()
    {
        for (int y = 0; y < 3; y++)
            for (int x = 0; x < 3; x++)
                yield return new Int2(x, y);
    }
}

namespace Yurowm.GameCore
{
    public struct IntRange
    {
        public int min;
        public int max;

        public IntRange(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>A value from min to max, both included.</summary>
        public int Random() { return UnityEngine.Random.Range(min, max + 1); }
    }

    /// <summary>True at most once per interval of real time; spreads work over frames.</summary>
    public class DelayedAccess
    {
        readonly float delay;
        float last;

        public DelayedAccess(float delay)
        {
            this.delay = delay;
            last = UnityEngine.Time.realtimeSinceStartup;
        }

        public bool GetAccess()
        {
            if (UnityEngine.Time.realtimeSinceStartup - last < delay) return false;
            last = UnityEngine.Time.realtimeSinceStartup;
            return true;
        }
    }
}
