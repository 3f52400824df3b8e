// Stand-in for the DOTween tweening library: shortcut tweens on Transform, Camera and Light, and DOKill.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Here snapping is ignored, while DOTween rounds positions to whole numbers when it is
        /// true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => TweenMath.Vec3(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenMath.Float(target, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => TweenMath.Vec3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenMath.Float(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);

        /// <summary>
        /// Only RotateMode.Fast changes anything in this stub: it takes the shortest turn on each
        /// axis. The other modes tween the Euler angles straight to endValue, whereas DOTween's
        /// WorldAxisAdd and LocalAxisAdd add endValue to the current rotation.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => TweenMath.Rot(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => TweenMath.Rot(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => TweenMath.Vec3(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>
        /// Here randomness is ignored, and each shake offset is uniformly random on every axis;
        /// DOTween uses randomness to vary the shake direction.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
            => TweenMath.Shake(target, () => target.localPosition, v => target.localPosition = v, duration, strength, vibrato, fadeOut);

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => TweenMath.Shake(target, () => target.localRotation.eulerAngles, v => target.localRotation = Quaternion.Euler(v), duration, strength, vibrato, fadeOut);

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => TweenMath.Shake(target, () => target.localScale, v => target.localScale = v, duration, strength, vibrato, fadeOut);

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
            => TweenMath.Float(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration);

        public static Tweener DOIntensity(this Light target, float endValue, float duration)
            => TweenMath.Float(target, () => target.intensity, v => target.intensity = v, endValue, duration);

        public static Tweener DOColor(this Light target, Color endValue, float duration)
            => TweenMath.Col(target, () => target.color, v => target.color = v, endValue, duration);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
