// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour (lookups, enable state, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        Action[] msgs;
        TypeMsgs info;
        internal TypeMsgs Info => info ??= World.Info(GetType());

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.CompareTag(tag);
        internal override string GetName() => go != null ? go.nm : nm;
        internal override void SetName(string v) { if (go != null) go.name = v; else nm = v ?? ""; }

        internal virtual void EngineTick() { }

        internal Action Msg(int which)
        {
            msgs ??= new Action[3];
            var a = msgs[which];
            if (a != null) return a;
            var i = World.Info(GetType());
            var m = which == 0 ? i.update : which == 1 ? i.lateUpdate : i.fixedUpdate;
            a = m.ReturnType == typeof(void) && m.GetParameters().Length == 0
                ? (Action)Delegate.CreateDelegate(typeof(Action), this, m, false) : null;
            return msgs[which] = a ?? (() => m.Invoke(this, null));
        }

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type t, bool includeInactive = false) => go.GetComponentInChildren(t, includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => go.GetComponentsInChildren(t, includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type t, bool includeInactive = false) => go.GetComponentInParent(t, includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool en = true, live, started;
        public bool enabled
        {
            get => en;
            set
            {
                if (en == value) return;
                en = value;
                if (go == null || go.isAsset || dead) return;
                if (value) { if (World.MessagesOn && go.activeInHierarchy) World.EnableComp(this); }
                else if (live) { live = false; World.Call(this, World.Info(GetType()).onDisable); }
            }
        }
        public bool isActiveAndEnabled => live;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> cos = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => World.StartCo(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartNamed(methodName, null, false);
        public Coroutine StartCoroutine(string methodName, object value) => StartNamed(methodName, value, true);
        Coroutine StartNamed(string name, object value, bool hasArg)
        {
            var m = World.Named(GetType(), name, hasArg ? 1 : 0) ?? World.Named(GetType(), name, -1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            { Debug.LogError("Coroutine '" + name + "' couldn't be started!"); return null; }
            // An inactive or destroyed object gets an empty routine here; the named method is not
            // called and nothing is logged. Unity instead logs an error that the coroutine could
            // not be started because the game object is inactive.
            if (dead || go == null || go.isAsset || !go.activeInHierarchy) return World.StartCo(this, EmptyRoutine(), name);
            var e = World.Call(this, m, value, m.GetParameters().Length == 1) as IEnumerator;
            return e == null ? null : World.StartCo(this, e, name);
        }
        static IEnumerator EmptyRoutine() { yield break; }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var co in cos.ToArray()) if (co.root == routine) World.StopCo(co);
        }
        public void StopCoroutine(Coroutine routine) => World.StopCo(routine);
        public void StopCoroutine(string methodName)
        {
            foreach (var co in cos.ToArray()) if (co.name == methodName) World.StopCo(co);
        }
        public void StopAllCoroutines() => World.StopCoroutines(this);

        public void Invoke(string methodName, float time) => World.AddInvoke(this, methodName, time, 0);
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0) { Debug.LogError("InvokeRepeating: repeat rate must be greater than 0"); return; }
            World.AddInvoke(this, methodName, time, repeatRate);
        }
        public void CancelInvoke() { foreach (var v in World.invokes) if (v.owner == (object)this) v.off = true; }
        public void CancelInvoke(string methodName) { foreach (var v in World.invokes) if (v.owner == (object)this && v.name == methodName) v.off = true; }
        public bool IsInvoking() { foreach (var v in World.invokes) if (!v.off && v.owner == (object)this) return true; return false; }
        public bool IsInvoking(string methodName) { foreach (var v in World.invokes) if (!v.off && v.owner == (object)this && v.name == methodName) return true; return false; }

        public static void print(object message) => Debug.Log(message);
    }
}
