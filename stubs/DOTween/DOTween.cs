// Stand-in for the DOTween tweening library: the static DOTween class and the manager ticking tweens from EngineLoop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            // Re-hooked on every add (remove first, so never twice): survives an engine reset that clears its events.
            EngineLoop.OnTweenTick -= Tick; EngineLoop.OnTweenTick += Tick;
            EngineLoop.OnReset -= Clear; EngineLoop.OnReset += Clear;
            tweens.Add(t);
        }

        static void Clear() => tweens.Clear();

        static void Tick()
        {
            if (tweens.Count == 0) return;
            float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                try { t.Update(t.isIndependentUpdate ? udt : dt); }
                catch (Exception e) { t.active = false; Debug.LogError(e); }
            }
            tweens.RemoveAll(t => !t.active);
        }

        static int KillWhere(Func<Tween, bool> match, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && match(t)) { t.DoKill(complete); n++; }
            tweens.RemoveAll(t => !t.active);
            return n;
        }

        public static int Kill(object targetOrId, bool complete = false)
            => targetOrId == null ? 0 : KillWhere(t => ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId), complete);

        public static int KillAll(bool complete = false) => KillWhere(t => true, complete);

        /// <summary>
        /// With no tween playing, this stub gives an empty list, unlike DOTween, whose
        /// PlayingTweens gives null then.
        /// </summary>
        public static List<Tween> PlayingTweens() => tweens.FindAll(t => t.active && !t.complete);
    }
}
