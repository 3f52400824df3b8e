// Stands in for Unity's Instantiate: copies a GameObject tree with serialized fields, remapping internal references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Decl = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object Keep = new object();
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> refFields = new Dictionary<Type, bool>();

        internal static Object Clone(Object original, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.go;
            var map = new Dictionary<Object, Object>();
            if (srcGo == null)
            {
                var n = (Object)New(original.GetType());
                CopyFields(original, n, map, 0);
                n.name = original.name + "(Clone)";
                return n;
            }
            GameObject copy;
            Vector3 srcPos = srcGo.tr.position; Quaternion srcRot = srcGo.tr.rotation;
            World.suppress++;
            try
            {
                copy = Build(srcGo, null, map);
                foreach (var kv in map)
                    if (kv.Key is Component sc) CopyComponent(sc, (Component)kv.Value, map);
                copy.nm = srcGo.nm + "(Clone)";
                var t = copy.tr;
                if (parent != null)
                {
                    t.SetParent(parent, false);
                    if (worldStays && !setPose) { t.position = srcPos; t.rotation = srcRot; }
                }
                else if (!setPose) { t.lp = srcPos; t.lr = srcRot; }
                if (setPose) { t.position = pos; t.rotation = rot; }
            }
            finally { World.suppress--; }
            if (World.MessagesOn && !copy.isAsset && copy.activeInHierarchy) World.Activate(copy);
            return map[original];
        }

        static GameObject Build(GameObject s, Transform parentCopy, Dictionary<Object, Object> map)
        {
            bool asset = EngineLoop.makingAsset;
            EngineLoop.makingAsset = false;
            var g = new GameObject(s.nm);
            EngineLoop.makingAsset = asset;
            g.active = s.active; g.layer = s.layer; g.tag = s.tag; g.isStatic = s.isStatic;
            map[s] = g;
            foreach (var c in s.comps)
            {
                if (c.dead) continue;
                if (c is Transform) { map[c] = c.GetType() == g.tr.GetType() ? g.tr : g.ReplaceTransform(c.GetType()); continue; }
                map[c] = World.CreateComponent(c.GetType(), g);
            }
            if (parentCopy != null) { g.tr.parentT = parentCopy; parentCopy.children.Add(g.tr); }
            foreach (var ch in s.tr.children) if (!ch.dead) Build(ch.go, g.tr, map);
            return g;
        }

        static void CopyComponent(Component s, Component d, Dictionary<Object, Object> map)
        {
            if (s is Transform st) { var dt = (Transform)d; dt.lp = st.lp; dt.lr = st.lr; dt.ls = st.ls; }
            if (s is Behaviour sb) ((Behaviour)d).en = sb.en;
            CopyFields(s, d, map, 0);
        }

        static bool StopType(Type k) => k == null || k == typeof(object) || k == typeof(Object) || k == typeof(Component)
            || k == typeof(Behaviour) || k == typeof(MonoBehaviour) || k == typeof(Transform) || k == typeof(ScriptableObject);

        static FieldInfo[] Fields(Type t)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(t, out var r)) return r;
                var l = new List<FieldInfo>();
                for (var k = t; !StopType(k); k = k.BaseType)
                    foreach (var f in k.GetFields(Decl))
                    {
                        if (f.IsNotSerialized || f.IsLiteral) continue;
                        bool stub = k.Assembly == stubs;
                        if (stub || (!f.IsInitOnly && (f.IsPublic || HasSerializeField(f)))) l.Add(f);
                    }
                return fieldCache[t] = l.ToArray();
            }
        }

        static bool HasSerializeField(FieldInfo f)
        {
            foreach (var a in f.GetCustomAttributesData())
            {
                var n = a.AttributeType.Name;
                if (n == "SerializeField" || n == "SerializeFieldAttribute" || n == "SerializeReference") return true;
            }
            return false;
        }

        static void CopyFields(object s, object d, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(s.GetType()))
            {
                var v = Copy(f.GetValue(s), f.DeclaringType.Assembly == stubs, map, depth);
                if (v != Keep) f.SetValue(d, v);
            }
        }

        static object Copy(object v, bool stubCtx, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy. Unity's serializer would give a null field of a
            // plain serializable class a fresh instance instead.
            if (v == null) return null;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Object o) return map.TryGetValue(o, out var r) ? r : o;
            if (depth > 10) return Keep;
            if (t.IsValueType)
            {
                if (!HasRefFields(t)) return v;
                var box = RuntimeHelpers.GetObjectValue(v);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var x = Copy(f.GetValue(box), stubCtx || t.Assembly == stubs, map, depth + 1);
                    if (x != Keep) f.SetValue(box, x);
                }
                return box;
            }
            if (v is Array a)
            {
                if (a.Rank != 1) return Keep;
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var x = Copy(a.GetValue(i), stubCtx, map, depth + 1); if (x != Keep) n.SetValue(x, i); }
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) { var x = Copy(e, stubCtx, map, depth + 1); n.Add(x == Keep ? null : x); }
                return n;
            }
            // Delegates in fields declared in stub types are copied, with their targets remapped
            // to the clones. Unity's serializer copies no plain delegate fields.
            if (v is Delegate dl)
            {
                if (!stubCtx) return Keep;
                Delegate res = null;
                foreach (var one in dl.GetInvocationList())
                {
                    var nd = one;
                    if (one.Target is Object to && map.TryGetValue(to, out var nt))
                        nd = Delegate.CreateDelegate(one.GetType(), nt, one.Method, false) ?? one;
                    res = Delegate.Combine(res, nd);
                }
                return res;
            }
            // Every reference gets its own copy, even under SerializeReference. There, Unity keeps
            // a reference shared between fields of one object.
            bool plain = t.IsClass && (t.Assembly == stubs || (t.IsSerializable && !(t.Namespace ?? "").StartsWith("System")));
            if (!plain) return Keep;
            var p = New(t);
            CopyFields(v, p, map, depth + 1);
            return p;
        }

        static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static bool HasRefFields(Type t)
        {
            lock (refFields)
            {
                if (refFields.TryGetValue(t, out var r)) return r;
                refFields[t] = false;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || HasRefFields(f.FieldType))) { r = true; break; }
                return refFields[t] = r;
            }
        }
    }
}
