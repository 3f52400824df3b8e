// Stands in for UnityEngine.GameObject: components, activation, tags, layers, messages, scene membership.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>(4);
        internal Transform tr;
        internal bool active = true, isAsset, dontDestroy;
        string tagName = "Untagged";
        static readonly Dictionary<Type, Type[]> required = new Dictionary<Type, Type[]>();

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            nm = name ?? "";
            isAsset = EngineLoop.makingAsset;
            tr = (Transform)World.CreateComponent(typeof(Transform), this);
            World.all.Add(this);
            if (components != null) foreach (var t in components) AddComponent(t);
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        /// <summary>
        /// Any int is stored as the layer here. Unity accepts only layers 0 to 31 and logs an error
        /// for others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is kept as the tag here, and null becomes "Untagged". Unity throws for a tag
        /// that is not defined in the project's tag list.
        /// </summary>
        public string tag { get => tagName; set => tagName = value ?? "Untagged"; }
        /// <summary>
        /// An undefined tag just compares unequal here. Unity reports an error for a tag that is
        /// not defined.
        /// </summary>
        public bool CompareTag(string tag) => tagName == tag;
        public bool activeSelf => active;
        public bool activeInHierarchy
        {
            get { for (var t = tr; t != null; t = t.parentT) if (!t.go.active) return false; return true; }
        }
        public bool isStatic { get; set; }
        public UnityEngine.SceneManagement.Scene scene => new UnityEngine.SceneManagement.Scene(isAsset ? null : World.sceneName);

        public void SetActive(bool value)
        {
            if (active == value || dead) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (isAsset || was == now) return;
            if (now) World.Activate(this); else World.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            { Debug.LogError("AddComponent: invalid component type " + componentType); return null; }
            if (dead) return null;
            if (typeof(Transform).IsAssignableFrom(componentType)) return ReplaceTransform(componentType);
            foreach (var r in Required(componentType))
                if (r != componentType && !r.IsAbstract && GetComponent(r) == null) AddComponent(r);
            var c = World.CreateComponent(componentType, this);
            if (!isAsset && World.MessagesOn && activeInHierarchy) World.EnableComp(c);
            return c;
        }

        internal Transform ReplaceTransform(Type t)
        {
            if (tr.GetType() == t || t.IsInstanceOfType(tr)) return tr;
            var old = tr;
            var n = (Transform)Activator.CreateInstance(t, true);
            n.go = this;
            n.lp = old.lp; n.lr = old.lr; n.ls = old.ls;
            n.parentT = old.parentT;
            n.children.AddRange(old.children);
            foreach (var ch in n.children) ch.parentT = n;
            if (n.parentT != null) n.parentT.children[n.parentT.children.IndexOf(old)] = n;
            comps[comps.IndexOf(old)] = n;
            tr = n;
            old.dead = true;
            World.Register(n);
            return n;
        }

        static Type[] Required(Type t)
        {
            lock (required)
            {
                if (required.TryGetValue(t, out var r)) return r;
                var l = new List<Type>();
                foreach (var a in t.GetCustomAttributes(true))
                {
                    var at = a.GetType();
                    if (at.Name != "RequireComponent" && at.Name != "RequireComponentAttribute") continue;
                    foreach (var f in at.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (f.FieldType == typeof(Type) && f.GetValue(a) is Type x && !l.Contains(x)) l.Add(x);
                    foreach (var p in at.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (p.PropertyType == typeof(Type) && p.GetIndexParameters().Length == 0 && p.GetValue(a) is Type x && !l.Contains(x)) l.Add(x);
                }
                return required[t] = l.ToArray();
            }
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (!c.dead && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component[] GetComponents(Type type) { var l = new List<Component>(); Collect(type, l); return l.ToArray(); }
        public T[] GetComponents<T>() => Cast<T>(GetComponents(typeof(T)));
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            return InChildren(type, includeInactive);
        }
        Component InChildren(Type type, bool inc)
        {
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (var ch in tr.children)
                if (inc || ch.go.active) { c = ch.go.InChildren(type, inc); if (c != null) return c; }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var l = new List<Component>();
            if (includeInactive || activeInHierarchy) AllInChildren(type, includeInactive, l);
            return l.ToArray();
        }
        void AllInChildren(Type type, bool inc, List<Component> l)
        {
            Collect(type, l);
            foreach (var ch in tr.children) if (inc || ch.go.active) ch.go.AllInChildren(type, inc, l);
        }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (var t = tr; t != null; t = t.parentT)
            {
                if (!includeInactive && !t.go.activeInHierarchy) continue;
                var c = t.go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var l = new List<Component>();
            for (var t = tr; t != null; t = t.parentT) if (includeInactive || t.go.activeInHierarchy) t.go.Collect(typeof(T), l);
            return Cast<T>(l.ToArray());
        }
        void Collect(Type type, List<Component> l) { foreach (var c in comps) if (!c.dead && type.IsInstanceOfType(c)) l.Add(c); }
        static T[] Cast<T>(Component[] a) { var r = new T[a.Length]; for (int i = 0; i < a.Length; i++) r[i] = (T)(object)a[i]; return r; }

        public void SendMessage(string methodName) => SendMessage(methodName, null, false);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, true);
        void SendMessage(string methodName, object value, bool hasArg)
        {
            bool any = false;
            foreach (var c in comps.ToArray())
            {
                if (c.dead || !(c is MonoBehaviour)) continue;
                var m = World.Named(c.GetType(), methodName, hasArg ? 1 : 0) ?? (hasArg ? World.Named(c.GetType(), methodName, 0) : World.Named(c.GetType(), methodName, 1));
                if (m == null) continue;
                any = true;
                World.Call(c, m, value, m.GetParameters().Length == 1);
            }
            if (!any) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// A name that contains '/' is matched against the whole object name here. Unity treats
        /// such a name as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var g in World.all)
                if (!g.dead && !g.isAsset && g.nm == name && g.activeInHierarchy) return g;
            return null;
        }
    }
}
