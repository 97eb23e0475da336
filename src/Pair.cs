/*
 * Compares two values regardless of their order. Equals accepts either the straight or the crossed
 * match of the fields. GetHashCode combines the two hashes with XOR, which gives the same result
 * both ways round, so pairs that are equal also hash alike. The == operator handles nulls first
 * and then defers to Equals.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Two values of one type with no order: (a, b) equals (b, a), e.g. the two bombs of a mix.
/// </summary>
[Serializable]
public class Pair<T>
{
    public T a;
    public T b;

    public Pair(T a, T b)
    {
        this.a = a;
        this.b = b;
    }

    public override bool Equals(object obj)
    {
        Pair<T> other = obj as Pair<T>;
        if (other == null)
        {
            return false;
        }
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        return (comparer.Equals(a, other.a) && comparer.Equals(b, other.b))
            || (comparer.Equals(a, other.b) && comparer.Equals(b, other.a));
    }

    public override int GetHashCode()
    {
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        int hashA = a == null ? 0 : comparer.GetHashCode(a);
        int hashB = b == null ? 0 : comparer.GetHashCode(b);
        // XOR is order-free, so (x, y) and (y, x) collide as Equals needs. A pair of two equal
        // values, or of two nulls, hashes to 0.
        return hashA ^ hashB;
    }

    public static bool operator ==(Pair<T> left, Pair<T> right)
    {
        // Two null pairs are equal. A null on only one side is unequal, and Equals is never called
        // on null.
        if (ReferenceEquals(left, null))
        {
            return ReferenceEquals(right, null);
        }
        return left.Equals(right);
    }

    public static bool operator !=(Pair<T> left, Pair<T> right)
    {
        return !(left == right);
    }
}
