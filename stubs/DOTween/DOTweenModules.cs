// Stand-in for the DOTween tweening library: the UI, Sprite and Audio module shortcuts.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => TweenMath.Float(target, () => target.alpha, v => target.alpha = v, endValue, duration);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => TweenMath.Col(target, () => target.color, v => target.color = v, endValue, duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => TweenMath.Float(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);

        /// <summary>
        /// In this stub, snapping is ignored on these RectTransform tweens, whereas DOTween rounds
        /// the tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => TweenMath.Vec2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => TweenMath.Float(target, () => target.anchoredPosition.x, x => { var p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => TweenMath.Float(target, () => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => TweenMath.Vec2(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
            => TweenMath.Col(target, () => target.color, v => target.color = v, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => TweenMath.Float(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);
    }

    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
            => TweenMath.Float(target, () => target.volume, v => target.volume = v, endValue, duration);
    }
}
