// Helpers the scene setups use to build objects the way a Unity scene file would: roots stay
// inactive until the whole scene is wired, serialized fields are filled, inspector data comes
// from files under Resources/Host/.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class SceneKit
{
    static readonly List<GameObject> roots = new List<GameObject>();
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>A root object, kept inactive until Activate so Awake sees the wired fields.</summary>
    public static GameObject Root(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    public static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }

    public static void Activate()
    {
        foreach (var go in roots) go.SetActive(true);
        roots.Clear();
    }

    static FieldInfo Field(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            var f = t.GetField(name, All);
            if (f != null) return f;
        }
        throw new MissingFieldException(type.Name, name);
    }

    public static void Set(object target, string field, object value)
    {
        Field(target.GetType(), field).SetValue(target, value);
    }

    public static object Get(object target, string field)
    {
        return Field(target.GetType(), field).GetValue(target);
    }

    /// <summary>Inspector values from Resources/&lt;path&gt;.json, applied with JsonUtility's rules.</summary>
    public static void Data(object target, string path)
    {
        var asset = Resources.Load<TextAsset>(path);
        if (asset == null) throw new ArgumentException("no data file Resources/" + path);
        JsonUtility.FromJsonOverwrite(asset.text, target);
    }

    static bool Serialized(FieldInfo f)
    {
        return !f.IsStatic && !f.IsNotSerialized && f.GetCustomAttribute<HideInInspector>() == null
            && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);
    }

    /// <summary>
    /// Gives each null serialized engine field of the component an object: a child object holding
    /// that component, or a blank asset (sprite, clip, material, font ...). Fields of the game's own
    /// types and arrays are left for explicit lines.
    /// </summary>
    public static void Fill(Component c)
    {
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(All))
            {
                if (!Serialized(f) || f.GetValue(c) as UnityEngine.Object != null) continue;
                object value = Make(c.gameObject, f.FieldType, f.Name);
                if (value != null) f.SetValue(c, value);
            }
    }

    static object Make(GameObject owner, Type type, string name)
    {
        if (type.Assembly != typeof(GameObject).Assembly || type.IsAbstract) return null;
        if (type == typeof(GameObject)) return Child(owner, name);
        if (type == typeof(Transform)) return Child(owner, name).transform;
        if (typeof(Component).IsAssignableFrom(type))
        {
            if (type == typeof(Collider)) type = typeof(SphereCollider);
            return Child(owner, name).AddComponent(type);
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
        return null;
    }
}
