// Stand-in for the DOTween plug-in (DG.Tweening): tweens move their value over their duration with
// their ease, From() swaps the ends, OnComplete runs at the end, and a Sequence runs its callbacks and
// intervals in order. Engine ticks them each frame; a tween whose target is destroyed stops.
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, OutQuad, InBack, OutBack }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        Ease ease = Ease.OutQuad;
        bool isFrom;
        Func<bool, Action<float>> begin;
        Action<float> apply;
        TweenCallback onComplete;

        internal static Tween To(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            var tween = new Tween { target = target, duration = duration };
            // The start value is read on the first frame, so calls chained after creation still apply.
            tween.begin = from =>
            {
                Vector3 a = get(), b = end;
                if (from) (a, b) = (b, a);
                return p => set(Vector3.LerpUnclamped(a, b, p));
            };
            Engine.tweens.Add(tween);
            return tween;
        }

        public Tween SetEase(Ease ease) { this.ease = ease; return this; }
        /// <summary>
        /// The target keeps its current value until the tween's first frame here, while DOTween
        /// sends it to the from value as soon as From is called.
        /// </summary>
        public Tween From() { isFrom = true; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }
        /// <summary>Stops the tween where it is, without its OnComplete.</summary>
        public void Kill() => Engine.tweens.Remove(this);

        /// <summary>Advances the tween; returns true once it has ended.</summary>
        internal virtual bool Tick(float deltaTime)
        {
            apply ??= begin(isFrom);
            elapsed += deltaTime;
            float p = duration <= 0 ? 1 : Math.Min(elapsed / duration, 1);
            apply(Evaluate(ease, p));
            if (p < 1) return false;
            onComplete?.Invoke();
            return true;
        }

        static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            return ease switch
            {
                Ease.InBack => c3 * t * t * t - c1 * t * t,
                Ease.OutBack => 1 + c3 * MathF.Pow(t - 1, 3) + c1 * MathF.Pow(t - 1, 2),
                _ => 1 - (1 - t) * (1 - t),
            };
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, TweenCallback callback)> steps = new();
        int next;

        public Sequence AppendCallback(TweenCallback callback) { steps.Add((duration, callback)); return this; }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }

        /// <summary>
        /// Ease and OnComplete set on a sequence are never used here, unlike DOTween, which runs a
        /// sequence's OnComplete when it ends.
        /// </summary>
        internal override bool Tick(float deltaTime)
        {
            elapsed += deltaTime;
            while (next < steps.Count && steps[next].at <= elapsed) steps[next++].callback();
            return next == steps.Count && elapsed >= duration;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Engine.tweens.Add(sequence);
            return sequence;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tween DOScale(this Transform target, Vector3 endValue, float duration) =>
            Tween.To(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            Tween.To(target, () => new Vector3(target.alpha, 0), v => target.alpha = v.x, new Vector3(endValue, 0), duration);
        public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            Tween.To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            Tween.To(target, () => new Vector3(0, target.anchoredPosition.y), v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v.y), new Vector3(0, endValue), duration);
    }
}
