// Stands in for Unity's native object registry, message dispatch and player loop (internal).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class TypeMsgs
    {
        internal MethodInfo awake, onEnable, start, update, lateUpdate, fixedUpdate, onDisable, onDestroy;
        internal MethodInfo[] phys = new MethodInfo[6]; // TriggerEnter/Stay/Exit, CollisionEnter/Stay/Exit
        internal bool tick;
        internal readonly Dictionary<string, MethodInfo> named = new Dictionary<string, MethodInfo>();
    }

    internal sealed class Invocation
    {
        internal MonoBehaviour owner; internal string name; internal MethodInfo m;
        internal double at; internal float repeat; internal bool off;
    }

    internal static class World
    {
        const BindingFlags Decl = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal const double Eps = 1e-5;
        static readonly Dictionary<Type, TypeMsgs> msgs = new Dictionary<Type, TypeMsgs>();
        static readonly string[] physNames = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit", "OnCollisionEnter", "OnCollisionStay", "OnCollisionExit" };

        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Component> updaters = new List<Component>(), lateUpdaters = new List<Component>(),
            fixedUpdaters = new List<Component>(), tickers = new List<Component>();
        internal static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, double>> delayed = new List<KeyValuePair<Object, double>>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static int suppress, deadCount, frame, fixedCount, phase; // phase: 0 idle 1 fixed 2 update 3 coroutines 4 late 5 end
        internal static double time, unscaled, fixedAcc;
        internal static string sceneName = "";
        internal static string pendingScene;
        internal static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        internal static bool MessagesOn => suppress == 0;

        // ---------- reflection ----------
        internal static TypeMsgs Info(Type t)
        {
            if (msgs.TryGetValue(t, out var i)) return i;
            i = new TypeMsgs
            {
                awake = Find(t, "Awake"), onEnable = Find(t, "OnEnable"), start = Find(t, "Start"),
                update = Find(t, "Update"), lateUpdate = Find(t, "LateUpdate"), fixedUpdate = Find(t, "FixedUpdate"),
                onDisable = Find(t, "OnDisable"), onDestroy = Find(t, "OnDestroy"),
            };
            for (int k = 0; k < 6; k++) i.phys[k] = Find(t, physNames[k], k < 3 ? typeof(Collider) : typeof(Collision));
            var et = t.GetMethod("EngineTick", BindingFlags.Instance | BindingFlags.NonPublic);
            i.tick = et != null && et.DeclaringType != typeof(Component);
            msgs[t] = i;
            return i;
        }

        static bool Stop(Type k) => k == null || k == typeof(object) || k == typeof(Object) || k == typeof(Component)
            || k == typeof(Behaviour) || k == typeof(MonoBehaviour) || k == typeof(ScriptableObject);

        static MethodInfo Find(Type t, string name, params Type[] ps)
        {
            for (var k = t; !Stop(k); k = k.BaseType)
            {
                var m = k.GetMethod(name, Decl, null, ps, null);
                if (m != null) return m;
            }
            return null;
        }

        // A user method looked up by name (Invoke, StartCoroutine(string), SendMessage); argc -1 = any.
        internal static MethodInfo Named(Type t, string name, int argc)
        {
            var i = Info(t); string key = name + "/" + argc;
            lock (i.named)
            {
                if (i.named.TryGetValue(key, out var m)) return m;
                for (var k = t; m == null && !Stop(k); k = k.BaseType)
                    foreach (var c in k.GetMethods(Decl))
                        if (c.Name == name && (argc < 0 || c.GetParameters().Length == argc)) { m = c; break; }
                i.named[key] = m;
                return m;
            }
        }

        internal static void Log(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            try { Debug.LogException(e); } catch { Console.Error.WriteLine(e); }
        }

        internal static object Call(object target, MethodInfo m, object arg = null, bool hasArg = false)
        {
            if (m == null) return null;
            try { return m.Invoke(target, hasArg ? new[] { arg } : m.GetParameters().Length == 1 ? new object[] { null } : null); }
            catch (Exception e) { Log(e); return null; }
        }

        // ---------- registry ----------
        internal static Component CreateComponent(Type t, GameObject g)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = g;
            g.comps.Add(c);
            Register(c);
            return c;
        }

        internal static void Register(Component c)
        {
            var i = c.Info;
            if (i.update != null) updaters.Add(c);
            if (i.lateUpdate != null) lateUpdaters.Add(c);
            if (i.fixedUpdate != null) fixedUpdaters.Add(c);
            if (i.tick) tickers.Add(c);
            if (c is Collider col) colliders.Add(col);
            if (c is Rigidbody rb) bodies.Add(rb);
        }

        internal static void Compact()
        {
            if (deadCount == 0) return;
            deadCount = 0;
            all.RemoveAll(g => g.dead);
            updaters.RemoveAll(c => c.dead); lateUpdaters.RemoveAll(c => c.dead);
            fixedUpdaters.RemoveAll(c => c.dead); tickers.RemoveAll(c => c.dead);
            colliders.RemoveAll(c => c.dead); bodies.RemoveAll(c => c.dead);
        }

        // ---------- lifecycle ----------
        internal static void EnableComp(Component c)
        {
            var i = c.Info;
            if (!c.awoken) { c.awoken = true; Call(c, i.awake); }
            if (c is Behaviour b && b.en && !b.live && !c.dead && c.go.activeInHierarchy)
            {
                b.live = true;
                Call(c, i.onEnable);
                if (!b.started) pendingStart.Add(b);
            }
        }

        internal static void Activate(GameObject g)
        {
            if (!MessagesOn || g.isAsset || g.dead) return;
            foreach (var c in g.comps.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (!c.dead) EnableComp(c);
            }
            foreach (var ch in g.tr.children.ToArray())
                if (ch.go.activeSelf && g.activeInHierarchy) Activate(ch.go);
        }

        internal static void Deactivate(GameObject g)
        {
            if (g.isAsset || g.dead) return;
            foreach (var c in g.comps.ToArray())
            {
                if (c is Behaviour b && b.live) { b.live = false; Call(c, c.Info.onDisable); }
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (var ch in g.tr.children.ToArray())
                if (ch.go.activeSelf) Deactivate(ch.go);
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.dead) return;
            if (o is GameObject g)
            {
                if (!g.isAsset && g.activeInHierarchy) Deactivate(g);
                SendDestroy(g);
                MarkDead(g);
                g.tr.parentT?.children.Remove(g.tr);
            }
            else if (o is Transform) Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
            else if (o is Component c)
            {
                var i = c.Info;
                if (c is Behaviour b && b.live) { b.live = false; Call(c, i.onDisable); }
                if (c.awoken && !c.go.isAsset) { c.awoken = false; Call(c, i.onDestroy); }
                KillComp(c);
                c.go?.comps.Remove(c);
            }
            else { o.dead = true; deadCount++; }
        }

        static void SendDestroy(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
                if (c.awoken && !c.dead && !g.isAsset) { c.awoken = false; Call(c, c.Info.onDestroy); }
            foreach (var ch in g.tr.children.ToArray()) SendDestroy(ch.go);
        }

        static void KillComp(Component c)
        {
            c.dead = true; deadCount++;
            if (c is Behaviour b) b.live = false;
            if (c is MonoBehaviour mb) { StopCoroutines(mb); foreach (var v in invokes) if (v.owner == (object)mb) v.off = true; }
        }

        internal static void MarkDead(GameObject g)
        {
            if (g.dead) return;
            g.dead = true; deadCount++;
            foreach (var c in g.comps) KillComp(c);
            foreach (var ch in g.tr.children.ToArray()) MarkDead(ch.go);
        }

        internal static void AfterReparent(GameObject g, bool wasActive, bool wasAsset)
        {
            var p = g.tr.parentT;
            bool asset = p != null ? p.go.isAsset : wasAsset, now = g.activeInHierarchy;
            if (!wasAsset && wasActive && (asset || !now)) Deactivate(g);
            if (asset != wasAsset) SetAsset(g, asset);
            if (!asset && now && (wasAsset || !wasActive)) Activate(g);
        }

        internal static void SetAsset(GameObject g, bool asset)
        {
            g.isAsset = asset;
            foreach (var ch in g.tr.children) SetAsset(ch.go, asset);
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCo(MonoBehaviour mb, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (mb.dead || mb.go == null || mb.go.isAsset || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.go?.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, root = routine, name = name };
            co.stack.Add(routine);
            mb.cos.Add(co);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCo(Coroutine co)
        {
            if (co == null || co.done) return;
            co.done = true;
            co.owner?.cos.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            if (mb.cos.Count == 0) return;
            foreach (var co in mb.cos.ToArray()) co.done = true;
            mb.cos.Clear();
        }

        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack[co.stack.Count - 1];
                bool more; object cur = null;
                try { more = top.MoveNext(); if (more) cur = top.Current; }
                catch (Exception e) { Log(e); StopCo(co); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.RemoveAt(co.stack.Count - 1);
                    if (co.stack.Count == 0) { StopCo(co); return; }
                    continue;
                }
                co.yFrame = frame; co.yPhase = phase; co.yFixed = fixedCount; co.waitOn = cur;
                switch (cur)
                {
                    case null: co.kind = 0; return;
                    case WaitForSeconds w: co.kind = 1; co.until = time + w.seconds; return;
                    case WaitForEndOfFrame _: co.kind = 2; return;
                    case WaitForFixedUpdate _: co.kind = 3; return;
                    case Coroutine _: co.kind = 4; return;
                    case AsyncOperation _: co.kind = 5; return;
                    case IEnumerator e: if (co.stack.Count > 64 || co.stack.Contains(e)) { co.kind = 0; return; } co.stack.Add(e); continue;
                    default: co.kind = 0; return;
                }
            }
        }

        static bool Ready(Coroutine co, int ph)
        {
            if (co.done) return false;
            if (co.owner == null || co.owner.dead) { StopCo(co); return false; }
            switch (co.kind)
            {
                case 2: return ph == 5 && (co.yFrame < frame || co.yPhase < 5);
                case 3: return ph == 1 && co.yFixed < fixedCount;
                default:
                    if (ph != 3 || co.yFrame >= frame) return false;
                    if (co.kind == 1) return time + Eps >= co.until;
                    if (co.kind == 4) return ((Coroutine)co.waitOn).done;
                    if (co.kind == 5) return ((AsyncOperation)co.waitOn).isDone;
                    return true;
            }
        }

        static void Resume(int ph)
        {
            int n = coroutines.Count;
            for (int k = 0; k < n; k++) { var co = coroutines[k]; if (Ready(co, ph)) Step(co); }
        }

        internal static Invocation AddInvoke(MonoBehaviour mb, string name, float delay, float repeat)
        {
            var m = Named(mb.GetType(), name, 0);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return null; }
            var v = new Invocation { owner = mb, name = name, m = m, at = time + Math.Max(0, delay), repeat = repeat };
            invokes.Add(v);
            return v;
        }

        static void RunInvokes()
        {
            int n = invokes.Count;
            for (int k = 0; k < n; k++)
            {
                var v = invokes[k];
                if (v.off) continue;
                if (v.owner.dead) { v.off = true; continue; }
                if (time + Eps < v.at) continue;
                if (v.repeat > 0) v.at += v.repeat; else v.off = true;
                Call(v.owner, v.m);
            }
            invokes.RemoveAll(v => v.off);
        }

        // ---------- frame ----------
        static void StartPass()
        {
            if (pendingStart.Count == 0) return;
            var arr = pendingStart.ToArray(); pendingStart.Clear();
            foreach (var b in arr)
            {
                if (b.dead || b.started || !b.live) continue;
                b.started = true;
                if (Call(b, b.Info.start) is IEnumerator e && b is MonoBehaviour mb) StartCo(mb, e, "Start");
            }
        }

        static bool CanRun(Component c) => !c.dead && c is Behaviour b && b.live && b.started && !c.go.isAsset;

        static void RunList(List<Component> list, int which)
        {
            int n = list.Count;
            for (int k = 0; k < n; k++)
            {
                var c = list[k];
                if (!CanRun(c)) continue;
                var a = c.Msg(which);
                try { a(); } catch (Exception e) { Log(e); }
            }
        }

        internal static void Frame()
        {
            Compact();
            if (coroutines.Count > 256 && coroutines.Exists(c => c.done)) coroutines.RemoveAll(c => c.done);
            // Every frame adds exactly 1/60 s of unscaled time, however long it really took,
            // unlike Unity, which measures elapsed wall time; realtimeSinceStartup follows this
            // same counted clock.
            float ts = Time.timeScale, udt = 1f / 60f, dt = udt * ts;
            frame++; time += dt; unscaled += udt;
            Time.frameCount = frame; Time.deltaTime = dt; Time.unscaledDeltaTime = udt;
            Time.time = (float)time; Time.unscaledTime = (float)unscaled; Time.realtimeSinceStartup = (float)unscaled;

            float fdt = Time.fixedDeltaTime > 0 ? Time.fixedDeltaTime : udt;
            fixedAcc += dt;
            // Catch-up is limited to 8 fixed steps a frame, and any leftover larger than one step
            // is dropped after the loop, whereas Unity bounds it through Time.maximumDeltaTime.
            for (int n = 0; fixedAcc + 1e-6 >= fdt && n < 8; n++)
            {
                fixedAcc -= fdt;
                phase = 1; fixedCount++;
                Time.deltaTime = fdt; Time.fixedTime += fdt;
                StartPass();
                RunList(fixedUpdaters, 2);
                Physics.Step(fdt);
                Resume(1);
            }
            if (fixedAcc > fdt) fixedAcc = 0;
            Time.deltaTime = dt;

            phase = 2;
            StartPass();
            RunList(updaters, 0);

            phase = 3;
            Resume(3);
            RunInvokes();
            for (int k = 0; k < delayed.Count; k++)
                if (time + Eps >= delayed[k].Value) { destroyQueue.Add(delayed[k].Key); delayed.RemoveAt(k--); }
            try { EngineLoop.RaiseTweenTick(); } catch (Exception e) { Log(e); }
            int tn = tickers.Count;
            for (int k = 0; k < tn; k++)
            {
                var c = tickers[k];
                if (c.dead || c.go.isAsset || !c.go.activeInHierarchy) continue;
                try { c.EngineTick(); } catch (Exception e) { Log(e); }
            }

            phase = 4;
            RunList(lateUpdaters, 1);

            phase = 5;
            Resume(5);
            while (destroyQueue.Count > 0)
            {
                var arr = destroyQueue.ToArray(); destroyQueue.Clear();
                foreach (var o in arr) DestroyNow(o);
            }
            phase = 0;
            if (pendingScene != null && pendingOps.TrueForAll(o => o.allowSceneActivation))
            {
                string s = pendingScene; pendingScene = null;
                var ops = pendingOps.ToArray(); pendingOps.Clear();
                LoadScene(s);
                foreach (var op in ops) op.Finish();
            }
            Input.EndFrame();
        }

        internal static void LoadScene(string name)
        {
            foreach (var g in all.ToArray())
                if (!g.dead && !g.isAsset && g.tr.parentT == null && !g.dontDestroy) DestroyNow(g);
            Physics.pairs.Clear();
            sceneName = name;
            // A name with no registered setup still clears the old scene and leaves an empty one
            // with only a console line, unlike Unity, which logs an error and does not load a
            // scene missing from the build.
            if (scenes.TryGetValue(name, out var setup)) setup();
            else Console.WriteLine("scene " + name + " has no setup yet");
        }

        internal static void ResetAll()
        {
            // Resetting ends the running app, so live behaviours get OnApplicationQuit first.
            foreach (var g in all.ToArray())
                if (!g.dead && !g.isAsset)
                    foreach (var c in g.comps.ToArray())
                        if (c is MonoBehaviour) Call(c, Named(c.GetType(), "OnApplicationQuit", 0));
            foreach (var g in all.ToArray()) MarkDead(g);
            foreach (var co in coroutines) co.done = true;
            all.Clear(); updaters.Clear(); lateUpdaters.Clear(); fixedUpdaters.Clear(); tickers.Clear();
            colliders.Clear(); bodies.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear();
            delayed.Clear(); destroyQueue.Clear(); pendingOps.Clear(); scenes.Clear();
            pendingScene = null; sceneName = ""; suppress = 0; deadCount = 0;
            frame = 0; fixedCount = 0; phase = 0; time = 0; unscaled = 0; fixedAcc = 0;
            Physics.ResetAll();
            Resources.ResetAll();
        }
    }
}
