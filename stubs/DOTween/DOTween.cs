// Stand-in for DOTween (DG.Tweening): tweens and sequences stepped each frame by a hidden,
// kept-alive updater object, with the shortcut and settings extensions the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo }

    public enum Ease { Linear, OutQuad, InOutQuad }

    public abstract class Tween
    {
        internal object target;
        internal float delay, elapsed, duration;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool killed, ignoreTimeScale;

        internal void Step(float dt)
        {
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                delay = 0;
            }
            Advance(dt);
        }

        internal abstract void Advance(float dt);

        /// <summary>Counts a finished loop; true when the tween is over.</summary>
        protected bool LoopDone()
        {
            completedLoops++;
            if (loops >= 0 && completedLoops >= Math.Max(loops, 1))
            {
                killed = true;
                onComplete?.Invoke();
                return true;
            }
            return false;
        }
    }

    public sealed class Tweener : Tween
    {
        internal Action begin;
        internal Action<float> apply;
        bool begun;

        internal override void Advance(float dt)
        {
            if (!begun)
            {
                begun = true;
                begin();
            }
            elapsed += dt;
            while (elapsed >= duration)
            {
                bool reverse = loopType == LoopType.Yoyo && completedLoops % 2 == 1;
                apply(reverse ? 0 : 1);
                if (LoopDone() || duration <= 0) return;
                elapsed -= duration;
            }
            float t = elapsed / duration;
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) t = 1 - t;
            apply(Eased(t));
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, TweenCallback call)> callbacks = new List<(float, TweenCallback)>();
        float fired = -1;

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            callbacks.Add((duration, callback));
            return this;
        }

        internal override void Advance(float dt)
        {
            elapsed += dt;
            for (int guard = 0; guard < 1000 && !killed; guard++)
            {
                float upTo = Math.Min(elapsed, duration);
                foreach (var c in callbacks.Where(c => c.at > fired && c.at <= upTo).ToList())
                {
                    if (killed) return;
                    c.call();
                }
                fired = upTo;
                if (elapsed < duration || killed || LoopDone()) return;
                elapsed -= duration;
                fired = -1;
                if (duration <= 0) return;
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenUpdater updater;

        internal static T Add<T>(T tween) where T : Tween
        {
            if (!updater)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<DOTweenUpdater>();
            }
            tweens.Add(tween);
            return tween;
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static void Kill(object target)
        {
            // Only the target is matched here and nothing is returned; DOTween's Kill also matches
            // tween ids and returns how many tweens it killed.
            foreach (var t in tweens.Where(t => Equals(t.target, target))) t.killed = true;
        }

        internal static Tweener To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T from = default;
            return Add(new Tweener
            {
                target = target, duration = duration, begin = () => from = get(), apply = t => set(lerp(from, end, t))
            });
        }
    }

    /// <summary>The hidden object whose Update steps every tween.</summary>
    public sealed class DOTweenUpdater : MonoBehaviour
    {
        void Update()
        {
            foreach (var t in DOTween.tweens.ToList())
            {
                if (t.killed) continue;
                if (t.target is UnityEngine.Object o && !o)
                {
                    t.killed = true;
                    continue;
                }
                try
                {
                    t.Step(t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    t.killed = true;
                    Engine.LogException(e);
                }
            }
            DOTween.tweens.RemoveAll(t => t.killed);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence().AppendInterval(delay).AppendCallback(callback);
            s.ignoreTimeScale = ignoreTimeScale;
            return s;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            DOTween.To(t, () => t.localScale, v => t.localScale = v, endValue, duration, Vector3.Lerp);

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            DOTween.To(t, () => t.position, v => t.position = v, endValue, duration, Vector3.Lerp);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            DOTween.To(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z),
                endValue, duration, (a, b, k) => a + (b - a) * k);

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            DOTween.To(g, () => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a),
                endValue, duration, (a, b, k) => a + (b - a) * k);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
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
        /// <summary>Accepts null, as the scripts kill sequences not yet made.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            // The complete argument is ignored here, so the tween just stops where it is;
            // DOTween's Kill(true) first jumps the tween to its end and fires its OnComplete.
            if (t != null) t.killed = true;
        }
    }
}
