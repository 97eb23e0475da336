// Stand-in for the match-3 engine library's content library (library not available): one prefab per
// content class of the game (chips, blocks, effects, goals, boosters...), built from the classes
// themselves since there are no prefab assets; [ContentSelector] fields point at other prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Yurowm.GameCore;

public static class Content
{
    static List<ILiveContent> prefabs;

    static List<ILiveContent> Prefabs
    {
        get
        {
            if (prefabs == null) Build();
            return prefabs;
        }
    }

    static void Build()
    {
        prefabs = new List<ILiveContent>();
        var types = typeof(Content).Assembly.GetTypes()
            .Where(t => typeof(ILiveContent).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
            .OrderBy(t => t.Name, StringComparer.Ordinal);
        foreach (Type type in types)
        {
            GameObject go = Placeholder.Prefab(type.Name);
            prefabs.Add((ILiveContent)go.AddComponent(type));
        }
        foreach (ILiveContent prefab in prefabs)
        {
            SelectContent(prefab);
            Placeholder.Fill(prefab);
        }
    }

    /// <summary>Fills each [ContentSelector] field (a prefab or a list of prefabs) from the library.</summary>
    static void SelectContent(ILiveContent prefab)
    {
        for (Type t = prefab.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var selector = (ContentSelector)f.GetCustomAttribute(typeof(ContentSelector));
                if (selector == null) continue;
                bool isList = f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>);
                Type item = isList ? f.FieldType.GetGenericArguments()[0] : f.FieldType;
                var found = prefabs.Where(p => item.IsInstanceOfType(p) && (selector.filter == null || selector.filter.IsInstanceOfType(p)))
                    .OrderBy(p => p.GetType() == item ? 0 : 1).ToList();
                if (isList)
                {
                    var list = (IList)Activator.CreateInstance(f.FieldType);
                    found.ForEach(p => list.Add(p));
                    f.SetValue(prefab, list);
                }
                else if (found.Count > 0)
                    f.SetValue(prefab, found[0]);
            }
    }

    public static T GetPrefab<T>() where T : class
    {
        return GetPrefab<T>(p => true);
    }

    public static T GetPrefab<T>(Func<T, bool> filter) where T : class
    {
        return Prefabs.OfType<T>().Where(filter).OrderBy(p => p.GetType() == typeof(T) ? 0 : 1).FirstOrDefault();
    }

    /// <summary>The prefab of that name (its class name).</summary>
    public static T GetPrefab<T>(string name) where T : class
    {
        return Prefabs.OfType<T>().FirstOrDefault(p => (p as ILiveContent).name == name);
    }

    public static List<T> GetPrefabList<T>(Func<T, bool> filter) where T : class
    {
        return Prefabs.OfType<T>().Where(filter).ToList();
    }

    /// <summary>A live instance of the prefab, named as the prefab.</summary>
    public static T Emit<T>(T prefab) where T : ILiveContent
    {
        if (prefab == null) return null;
        var instance = UnityEngine.Object.Instantiate(prefab.gameObject).GetComponent<T>();
        instance.name = prefab.name;
        ILiveContent.live.Add(instance);
        return instance;
    }

    public static T Emit<T>() where T : ILiveContent
    {
        return Emit(GetPrefab<T>());
    }
}
