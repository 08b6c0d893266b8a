// Stands in for DOTween (namespace DG.Tweening): the shortcuts, settings and eases the scripts use, run on EngineLoop.Tick.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // OutQuad is DOTween's default ease for tweens that never call SetEase.
    public enum Ease
    {
        Linear,
        OutQuad,
        OutBack,
        InOutCubic
    }

    public enum RotateMode
    {
        FastBeyond360
    }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal int loops = 1;
        internal Ease ease;
        internal TweenCallback onComplete;
        internal bool killed;
        internal bool paused;
        internal bool started;
        internal float elapsed;
        internal Action begin;
        internal Action<float> apply;

        private static readonly List<Tween> live = new List<Tween>();
        private static bool hooked;

        internal static T Start<T>(T t, UnityEngine.Object target, float duration, Ease ease, Action begin, Action<float> apply) where T : Tween
        {
            t.target = target;
            t.duration = duration;
            t.ease = ease;
            t.begin = begin;
            t.apply = apply;
            if (!hooked)
            {
                hooked = true;
                EngineLoop.Tick += Update;
            }
            live.Add(t);
            return t;
        }

        private static void Update(float deltaTime)
        {
            foreach (Tween t in live.ToArray())
            {
                if (!t.killed)
                {
                    try
                    {
                        t.Advance(deltaTime);
                    }
                    catch (Exception e)
                    {
                        t.killed = true;
                        Debug.LogError(e.ToString());
                    }
                }
            }
            live.RemoveAll(t => t.killed);
        }

        private void Advance(float deltaTime)
        {
            if (target == null)
            {
                killed = true;
                return;
            }
            if (paused)
            {
                return;
            }
            if (!started)
            {
                started = true;
                begin();
            }
            elapsed += deltaTime;
            if (duration <= 0f || (loops > 0 && elapsed >= duration * loops))
            {
                apply(1f);
                killed = true;
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }
            apply(Evaluate(ease, (elapsed % duration) / duration));
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutBack:
                    const float s = 1.70158f;
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InOutCubic:
                    if (t < 0.5f)
                    {
                        return 4f * t * t * t;
                    }
                    float u = -2f * t + 2f;
                    return 1f - u * u * u / 2f;
                default:
                    return t * (2f - t);
            }
        }
    }

    public sealed class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    /// <summary>
    /// Unlike DOTween's Sequence, this one has no Append, Join or Insert; it only carries the
    /// single tween DOJump builds.
    /// </summary>
    public sealed class Sequence : Tween
    {
        internal Sequence()
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        // -1 loops forever; 0 or 1 plays once; each loop restarts from the start value.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// DOTween's Kill also takes an optional complete flag; this one has none, so a killed
        /// tween stops where it is and its OnComplete never runs.
        /// </summary>
        public static void Kill(this Tween t)
        {
            t.killed = true;
        }

        /// <summary>
        /// Unlike DOTween, this stub has no Play or TogglePause, so a paused tween stays paused
        /// until its target is destroyed, which kills it.
        /// </summary>
        public static T Pause<T>(this T t) where T : Tween
        {
            t.paused = true;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        private static Vector3 Lerp(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
        }

        private static Tweener Vector(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            Vector3 from = default(Vector3);
            return Tween.Start(new Tweener(), target, duration, Ease.OutQuad, () => from = get(), p => set(Lerp(from, end, p)));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // FastBeyond360: the Euler angles run straight from the current ones to endValue, extra full turns included.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            // The mode argument is never read.
            return Vector(target, duration, () => target.eulerAngles, v => target.eulerAngles = v, endValue);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return Tween.Start(new Tweener(), target, duration, Ease.OutQuad, () => from = target.position.y, p =>
            {
                Vector3 pos = target.position;
                float y = from + (endValue - from) * p;
                target.position = new Vector3(pos.x, snapping ? (float)Math.Round(y) : y, pos.z);
            });
        }

        // The scale swings out by punch and back through the start value `vibrato` times, dying away; the backswing
        // is scaled by elasticity; it ends on the start value.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = default(Vector3);
            int swings = Math.Max(1, vibrato);
            return Tween.Start(new Tweener(), target, duration, Ease.OutQuad, () => from = target.localScale, p =>
            {
                float f = (float)Math.Sin(p * swings * 2.0 * Math.PI) * (1f - p);
                if (f < 0f)
                {
                    f *= Math.Clamp(elasticity, 0f, 1f);
                }
                target.localScale = new Vector3(from.x + punch.x * f, from.y + punch.y * f, from.z + punch.z * f);
            });
        }

        // Moves to endValue while hopping numJumps times, each hop rising jumpPower above the straight line.
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            // DOTween's DOJump also takes an optional snapping flag, which this stub lacks.
            Vector3 from = default(Vector3);
            int jumps = Math.Max(1, numJumps);
            return Tween.Start(new Sequence(), target, duration, Ease.Linear, () => from = target.position, p =>
            {
                Vector3 v = Lerp(from, endValue, p);
                float hop = p >= 1f ? 0f : p * jumps % 1f;
                target.position = new Vector3(v.x, v.y + jumpPower * 4f * hop * (1f - hop), v.z);
            });
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 from = default(Vector2);
            return Tween.Start(new Tweener(), target, duration, Ease.OutQuad, () => from = target.anchoredPosition, p =>
                target.anchoredPosition = new Vector2(from.x + (endValue.x - from.x) * p, from.y + (endValue.y - from.y) * p));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0f;
            return Tween.Start(new Tweener(), target, duration, Ease.OutQuad, () => from = target.alpha, p =>
                target.alpha = from + (endValue - from) * p);
        }
    }
}
