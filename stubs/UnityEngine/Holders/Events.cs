// Stands in for UnityEngine.Events (UnityAction delegates, UnityEvent): runtime listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not copied by Instantiate.
        [NonSerialized] List<Delegate> calls;
        protected void Add(Delegate d) { if (d != null) (calls ??= new List<Delegate>()).Add(d); }
        protected void Remove(Delegate d) => calls?.RemoveAll(c => c.Equals(d));
        protected Delegate[] Snapshot() => calls == null ? Array.Empty<Delegate>() : calls.ToArray();
        public void RemoveAllListeners() => calls?.Clear();
        /// <summary>
        /// Always 0 in this stub, which keeps no inspector-set listeners, unlike Unity, which
        /// counts them.
        /// </summary>
        public int GetPersistentEventCount() => 0;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (var d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }
}
