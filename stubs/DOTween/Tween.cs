// Stand-in for the DOTween tweening library: real tweens advanced by the engine loop.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Flash, InFlash, OutFlash and InOutFlash and DOTween's internal members after them are absent
    /// here; the members listed keep DOTween's order.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        public object target, id;
        internal float delay, duration;
        internal double delayElapsed, position;
        const double Eps = 1e-5;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate, isRelative, autoKill = true, active = true, started, complete;
        internal TweenCallback onComplete, onUpdate, onKill;

        internal abstract void Startup();
        internal abstract void Apply(float easedT);
        internal virtual void Increment() { }

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        float Eval(float f) => Easing.Evaluate(ease, loopType == LoopType.Yoyo && (completedLoops & 1) == 1 ? 1 - f : f);

        internal void Update(float dt)
        {
            if (!active || complete) return;
            if (TargetGone) { active = false; return; }
            if (!started)
            {
                delayElapsed += dt;
                if (delayElapsed < delay - Eps) return;
                dt = (float)Math.Max(0, delayElapsed - delay);
                started = true;
                Startup();
            }
            position += dt;
            bool done = false;
            while (true)
            {
                if (duration > 0 && position < duration - Eps) break;
                if (loops >= 0 && completedLoops >= loops - 1) { done = true; break; }
                if (duration <= 0) break;
                position = Math.Max(0, position - duration);
                completedLoops++;
                if (loopType == LoopType.Incremental) Increment();
            }
            Apply(Eval(done || duration <= 0 ? 1 : (float)(position / duration)));
            onUpdate?.Invoke();
            if (done) { completedLoops = loops; position = duration; Finish(); }
        }

        internal void DoComplete()
        {
            if (!active || complete || loops < 0) return;
            if (TargetGone) { active = false; return; }
            if (!started) { started = true; Startup(); }
            for (; completedLoops < loops - 1; completedLoops++) if (loopType == LoopType.Incremental) Increment();
            Apply(Eval(1));
            completedLoops = loops; position = duration;
            Finish();
        }

        void Finish()
        {
            complete = true;
            onComplete?.Invoke();
            if (autoKill) DoKill(false);
        }

        internal void DoKill(bool andComplete)
        {
            if (!active) return;
            if (andComplete) DoComplete();
            if (!active) return;
            active = false;
            onKill?.Invoke();
        }
    }

    public abstract class Tweener : Tween { }

    sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> get; readonly Action<T> set; readonly Func<T, T, float, T> lerp; readonly Func<T, T, T> add;
        readonly T endValue; T start, end;
        internal Func<T, T, T> fixEnd;

        internal TweenerCore(object target, Func<T> get, Action<T> set, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.target = target; this.get = get; this.set = set; this.endValue = endValue; this.duration = duration; this.lerp = lerp; this.add = add;
        }

        internal override void Startup()
        {
            start = get();
            end = isRelative ? add(start, endValue) : endValue;
            if (fixEnd != null) end = fixEnd(start, end);
        }

        internal override void Apply(float t) => set(lerp(start, end, t));
        internal override void Increment() { T next = lerp(start, end, 2); start = end; end = next; }
    }

    sealed class ShakeTweener : Tweener
    {
        readonly Func<Vector3> get; readonly Action<Vector3> set; readonly float strength; readonly int vibrato; readonly bool fadeOut;
        Vector3 start; Vector3[] pts;

        internal ShakeTweener(object target, Func<Vector3> get, Action<Vector3> set, float duration, float strength, int vibrato, bool fadeOut)
        {
            this.target = target; this.get = get; this.set = set; this.duration = duration; this.strength = strength; this.vibrato = vibrato; this.fadeOut = fadeOut;
            ease = Ease.Linear;
        }

        internal override void Startup()
        {
            start = get();
            int n = Math.Max(2, (int)(vibrato * duration));
            pts = new Vector3[n + 1];
            pts[0] = pts[n] = new Vector3(0, 0, 0);
            for (int i = 1; i < n; i++)
            {
                float a = strength * (fadeOut ? 1 - (float)i / n : 1);
                pts[i] = new Vector3(UnityEngine.Random.Range(-a, a), UnityEngine.Random.Range(-a, a), UnityEngine.Random.Range(-a, a));
            }
        }

        internal override void Apply(float t)
        {
            int n = pts.Length - 1;
            float x = Math.Clamp(t, 0, 1) * n;
            int i = Math.Min((int)x, n - 1);
            set(TweenMath.AddV3(start, TweenMath.V3(pts[i], pts[i + 1], x - i)));
        }
    }

    static class TweenMath
    {
        internal static float F(float a, float b, float t) => a + (b - a) * t;
        internal static Vector2 V2(Vector2 a, Vector2 b, float t) => new Vector2(F(a.x, b.x, t), F(a.y, b.y, t));
        internal static Vector3 V3(Vector3 a, Vector3 b, float t) => new Vector3(F(a.x, b.x, t), F(a.y, b.y, t), F(a.z, b.z, t));
        internal static Color C(Color a, Color b, float t) => new Color(F(a.r, b.r, t), F(a.g, b.g, t), F(a.b, b.b, t), F(a.a, b.a, t));
        internal static Vector2 AddV2(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        internal static Vector3 AddV3(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        internal static Color AddC(Color a, Color b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        static float Wrap(float d) { d %= 360f; return d > 180f ? d - 360f : d < -180f ? d + 360f : d; }
        internal static Vector3 Shortest(Vector3 s, Vector3 e) => new Vector3(s.x + Wrap(e.x - s.x), s.y + Wrap(e.y - s.y), s.z + Wrap(e.z - s.z));

        static T Add<T>(Tweener t) where T : Tweener { DOTween.Add(t); return (T)t; }
        internal static Tweener Float(object target, Func<float> get, Action<float> set, float end, float dur) => Add<Tweener>(new TweenerCore<float>(target, get, set, end, dur, F, (a, b) => a + b));
        internal static Tweener Vec2(object target, Func<Vector2> get, Action<Vector2> set, Vector2 end, float dur) => Add<Tweener>(new TweenerCore<Vector2>(target, get, set, end, dur, V2, AddV2));
        internal static Tweener Vec3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float dur) => Add<Tweener>(new TweenerCore<Vector3>(target, get, set, end, dur, V3, AddV3));
        internal static Tweener Col(object target, Func<Color> get, Action<Color> set, Color end, float dur) => Add<Tweener>(new TweenerCore<Color>(target, get, set, end, dur, C, AddC));
        internal static Tweener Rot(object target, Func<Quaternion> get, Action<Quaternion> set, Vector3 end, float dur, RotateMode mode)
            => Add<Tweener>(new TweenerCore<Vector3>(target, () => get().eulerAngles, v => set(Quaternion.Euler(v)), end, dur, V3, AddV3) { fixEnd = mode == RotateMode.Fast ? Shortest : null });
        internal static Tweener Shake(object target, Func<Vector3> get, Action<Vector3> set, float dur, float strength, int vibrato, bool fadeOut)
            => Add<Tweener>(new ShakeTweener(target, get, set, dur, strength, vibrato, fadeOut));
    }

    static class Easing
    {
        const float C1 = 1.70158f, C2 = C1 * 1.525f, C3 = C1 + 1, C4 = 2 * MathF.PI / 3, C5 = 2 * MathF.PI / 4.5f;

        static float Pow(float x, float p) => MathF.Pow(x, p);
        static float In(float t, float p) => Pow(t, p);
        static float Out(float t, float p) => 1 - Pow(1 - t, p);
        static float InOut(float t, float p) => t < 0.5f ? Pow(2, p - 1) * Pow(t, p) : 1 - Pow(-2 * t + 2, p) / 2;

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - MathF.Cos(t * MathF.PI / 2);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1) / 2;
                case Ease.InQuad: return In(t, 2);
                case Ease.Unset:
                case Ease.OutQuad: return Out(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return Pow(2, 10 * t - 10);
                case Ease.OutExpo: return 1 - Pow(2, -10 * t);
                case Ease.InOutExpo: return t < 0.5f ? Pow(2, 20 * t - 10) / 2 : (2 - Pow(2, -20 * t + 10)) / 2;
                case Ease.InCirc: return 1 - MathF.Sqrt(1 - t * t);
                case Ease.OutCirc: return MathF.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc: return t < 0.5f ? (1 - MathF.Sqrt(1 - 4 * t * t)) / 2 : (MathF.Sqrt(1 - Pow(-2 * t + 2, 2)) + 1) / 2;
                case Ease.InElastic: return -Pow(2, 10 * t - 10) * MathF.Sin((t * 10 - 10.75f) * C4);
                case Ease.OutElastic: return Pow(2, -10 * t) * MathF.Sin((t * 10 - 0.75f) * C4) + 1;
                case Ease.InOutElastic:
                    return t < 0.5f ? -(Pow(2, 20 * t - 10) * MathF.Sin((20 * t - 11.125f) * C5)) / 2
                                    : Pow(2, -20 * t + 10) * MathF.Sin((20 * t - 11.125f) * C5) / 2 + 1;
                case Ease.InBack: return C3 * t * t * t - C1 * t * t;
                case Ease.OutBack: return 1 + C3 * Pow(t - 1, 3) + C1 * Pow(t - 1, 2);
                case Ease.InOutBack:
                    return t < 0.5f ? Pow(2 * t, 2) * ((C2 + 1) * 2 * t - C2) / 2
                                    : (Pow(2 * t - 2, 2) * ((C2 + 1) * (t * 2 - 2) + C2) + 2) / 2;
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2;
                default: return t;
            }
        }
    }
}
