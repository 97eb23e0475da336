/*
 * Walks BaseType links from a type to the root, listing the type itself first; depth is that
 * list's length, so a class deriving directly from object has depth 2 and an interface has depth
 * 1.
 */
using System.Collections.Generic;
using System;

public static class TypesExtension
{
    public static List<Type> TypeHierarchy(this Type type)
    {
        var hierarchy = new List<Type>();

        do
        {
            hierarchy.Add(type);
            type = type.BaseType;
        } while (type != null);

        return hierarchy;
    }

    public static int GetDepthOfInheritance(this Type type)
    {
        return type.TypeHierarchy().Count;
    }
}
