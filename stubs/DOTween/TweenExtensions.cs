// Stand-in for the DOTween tweening library: tween settings (chained setters) and control extensions.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { if (!t.started) t.isRelative = true; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (!t.started) t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.SetLoops(loops); if (!t.started) t.loopType = loopType; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// A null tween throws here. DOTween itself checks for null and returns without doing
        /// anything.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false) => t.DoKill(complete);
        public static void Complete(this Tween t) => t.DoComplete();
        public static bool IsActive(this Tween t) => t != null && t.active;
        /// <summary>
        /// A null tween throws here, and only completion is checked. DOTween gives false for a null
        /// tween and for a paused one.
        /// </summary>
        public static bool IsPlaying(this Tween t) => t.active && !t.complete;
    }
}
