// Stands in for DOTween: the DO* shortcuts on transforms, sprites and UI, and kill by target.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored here and in the other move and anchor shortcuts; in DOTween, true
        /// rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            TweenPlugins.Vector(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.position, v => target.position = v, 0, endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.position, v => target.position = v, 1, endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            TweenPlugins.Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration);

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.localPosition, v => target.localPosition = v, 2, endValue, duration);

        /// <summary>
        /// mode is ignored here; each Euler axis takes its own shortest turn, and Fast is the only
        /// mode there is.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            TweenPlugins.Vector(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, true);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            TweenPlugins.Vector(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, true);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            TweenPlugins.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            Axis(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration);

        /// <summary>
        /// randomness and snapping are ignored here, so each shake offset is random on every axis;
        /// in DOTween, randomness bounds how far a shake's direction varies, and 0 shakes along a
        /// single direction.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            TweenPlugins.Shake(target, () => target.localPosition, v => target.localPosition = v, duration,
                new ShakeOptions { strength = strength, vibrato = vibrato, fadeOut = fadeOut });

        /// <summary>
        /// randomness is ignored here, as in DOShakePosition.
        /// </summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            TweenPlugins.Shake(target, () => target.localScale, v => target.localScale = v, duration,
                new ShakeOptions { strength = new Vector3(strength, strength, strength), vibrato = vibrato, fadeOut = fadeOut });

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            TweenPlugins.Float(target, () => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration);

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            TweenPlugins.Float(target, () => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            TweenPlugins.Float(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration);

        /// <summary>
        /// richTextEnabled, scrambleMode and scrambleChars are ignored here; DOTween can treat
        /// rich-text tags as tags while revealing and can show scrambled characters in place of the
        /// unrevealed ones.
        /// </summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null) =>
            TweenPlugins.Text(target, endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            TweenPlugins.Vector(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.anchoredPosition, v => target.anchoredPosition = v, 0, endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, () => target.anchoredPosition, v => target.anchoredPosition = v, 1, endValue, duration);

        public static Tweener DONormalizedPos(this ScrollRect target, Vector2 endValue, float duration, bool snapping = false) =>
            TweenPlugins.Vector(target, () => target.normalizedPosition, v => target.normalizedPosition = v, endValue, duration);

        public static int DOKill(this Component target, bool complete = false) => TweenManager.Kill(target, complete);

        public static int DOKill(this GameObject target, bool complete = false) => TweenManager.Kill(target, complete);

        static Tweener Axis(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, int axis, float end, float duration) =>
            TweenPlugins.Float(target, () => axis == 0 ? get().x : axis == 1 ? get().y : get().z, x =>
            {
                Vector3 v = get();
                if (axis == 0) v.x = x;
                else if (axis == 1) v.y = x;
                else v.z = x;
                set(v);
            }, end, duration);

        static Color Alpha(Color c, float a)
        {
            c.a = a;
            return c;
        }
    }
}
