// Stands in for UnityEngine.Object, ScriptableObject and TextAsset: identity, fake null, destroy, instantiate, find.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal string nm = "";
        internal bool dead;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => nm;
        internal virtual void SetName(string v) => nm = v ?? "";
        public int GetInstanceID() => id;
        public override string ToString() => dead ? "null" : name + " (" + GetType().FullName + ")";
        /// <summary>
        /// Equality here is by reference only, so a destroyed object does not Equals null, while
        /// UnityEngine.Object.Equals treats a destroyed object as equal to null, the same way its
        /// == operator does.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => id;

        static bool IsNull(Object o) => (object)o == null || o.dead;
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0) World.delayed.Add(new KeyValuePair<Object, double>(obj, World.time + t));
            else World.destroyQueue.Add(obj);
        }
        public static void DestroyImmediate(Object obj) => World.DestroyNow(obj);
        /// <summary>
        /// The allowDestroyingAssets argument is ignored here. Unity refuses to destroy an asset
        /// unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => World.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.go;
            // This stub marks the root of whatever object it is given. Unity only applies
            // DontDestroyOnLoad to root GameObjects (or components on them) and only warns for a
            // child.
            if (g != null) g.tr.root.go.dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, true, position, rotation);
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, false, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, false, true, position, rotation);

        public static Object[] FindObjectsOfType(Type type) => Find(type, false).ToArray();
        public static Object FindObjectOfType(Type type) { var l = Find(type, true); return l.Count > 0 ? l[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object { var l = Find(typeof(T), false); var r = new T[l.Count]; for (int i = 0; i < r.Length; i++) r[i] = (T)l[i]; return r; }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        static List<Object> Find(Type type, bool first)
        {
            var res = new List<Object>();
            var list = World.all;
            for (int i = 0; i < list.Count; i++)
            {
                var g = list[i];
                if (g.dead || g.isAsset || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) { res.Add(g); if (first) return res; }
                foreach (var c in g.comps)
                    if (!c.dead && type.IsInstanceOfType(c)) { res.Add(c); if (first) return res; }
            }
            return res;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = Create(type);
            so.Wake();
            return so;
        }
        internal static ScriptableObject Create(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
        internal void Wake()
        {
            var i = World.Info(GetType());
            World.Call(this, i.awake);
            World.Call(this, i.onEnable);
        }
    }

    public class TextAsset : Object
    {
        byte[] data;
        string str;
        public TextAsset() : this("") { }
        public TextAsset(string text) { str = text ?? ""; }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => str ??= DecodeUtf8(data);
        public byte[] bytes => data ??= Encoding.UTF8.GetBytes(str);
        public long dataSize => bytes.Length;
        public override string ToString() => text;

        static string DecodeUtf8(byte[] b)
        {
            int off = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, off, b.Length - off);
        }
    }
}
