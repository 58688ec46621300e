// Stand-in for DOTween: a small working tween engine for the headless build.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Linear, OutQuad, InCubic, OutElastic }

    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// A running tween: it plays from creation, advances by scaled time each frame, and completes
    /// (calling OnComplete once) after all its loops, or stops silently when killed.
    /// </summary>
    public abstract class Tween
    {
        public object target { get; internal set; }
        public bool active { get; internal set; }

        internal const float Eps = 1e-5f;
        internal float duration;
        internal float elapsed;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;

        /// <summary>Stops the tween where it is, without completing it.</summary>
        public void Kill()
        {
            if (active)
            {
                active = false;
                DOTween.tweens.Remove(this);
            }
        }

        internal void Advance(float dt)
        {
            if (target is UnityEngine.Object o && !o)
            {
                Kill();
                return;
            }
            elapsed += dt;
            // The tolerance keeps summed frame times such as 5 x 0.02 from ending a frame late.
            bool done = loops >= 0 && elapsed + Eps >= loops * duration;
            Goto(done ? loops * duration : elapsed, done);
            if (done && active)
            {
                Kill();
                onComplete?.Invoke();
            }
        }

        /// <summary>Moves the tween to time t from its start (all loops included).</summary>
        internal abstract void Goto(float t, bool done);
    }

    /// <summary>A tween of one value, applied through a setter given the eased position.</summary>
    public class Tweener : Tween
    {
        internal System.Action<float> apply;

        internal override void Goto(float t, bool done)
        {
            int loop;
            float f;
            if (duration <= 0f || done)
            {
                loop = System.Math.Max(loops, 1) - 1;
                f = 1f;
            }
            else
            {
                loop = (int)(t / duration);
                f = System.Math.Clamp((t - loop * duration) / duration, 0f, 1f);
            }
            float p = loopType == LoopType.Yoyo && (loop & 1) == 1 ? Evaluate(ease, 1f - f) : Evaluate(ease, f);
            apply(p);
        }

        internal static float Evaluate(Ease e, float t)
        {
            if (t <= 0f) { return 0f; }
            if (t >= 1f) { return 1f; }
            const float pi = System.MathF.PI;
            float u = 1f - t;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutElastic: return System.MathF.Pow(2f, -10f * t) * System.MathF.Sin((t * 10f - 0.75f) * (2f * pi / 3f)) + 1f;
                default: return 1f - u * u;
            }
        }
    }

    /// <summary>A timeline of intervals and callbacks, run in order.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float time, TweenCallback callback)> items = new List<(float, TweenCallback)>();
        private int next;

        public Sequence AppendInterval(float interval)
        {
            duration += System.Math.Max(interval, 0f);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add((duration, callback));
            return this;
        }

        internal override void Goto(float t, bool done)
        {
            float local = done ? float.PositiveInfinity : t;
            while (active && next < items.Count && items[next].time <= local + Eps)
            {
                items[next++].callback?.Invoke();
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        private static readonly List<Tween> frame = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            // The start value is read here, when the tween is made. DOTween itself reads it on the
            // tween's first update, so a value changed in between becomes the start here but not
            // in DOTween.
            float start = getter();
            return Add(new Tweener { apply = p => setter(ShortcutExtensions.L(start, endValue, p)) }, null, duration);
        }

        public static Sequence Sequence() => Add(new Sequence(), null, 0f);

        /// <summary>Kills every tween with this target, without completing them.</summary>
        public static int Kill(object target)
        {
            int count = 0;
            foreach (var t in tweens.ToArray())
            {
                if (ReferenceEquals(t.target, target) && t.active)
                {
                    t.Kill();
                    count++;
                }
            }
            return count;
        }

        /// <summary>The active tweens with this target, or null when there is none.</summary>
        public static List<Tween> TweensByTarget(object target)
        {
            List<Tween> found = null;
            foreach (var t in tweens)
            {
                if (t.active && ReferenceEquals(t.target, target))
                {
                    (found ??= new List<Tween>()).Add(t);
                }
            }
            return found;
        }

        internal static T Add<T>(T tween, object target, float duration) where T : Tween
        {
            tween.target = target;
            tween.duration = System.Math.Max(duration, 0f);
            tween.active = true;
            tweens.Add(tween);
            return tween;
        }

        /// <summary>Advances every tween by Time.deltaTime; called by the host once a frame.</summary>
        internal static void UpdateFrame()
        {
            float dt = Time.deltaTime;
            frame.Clear();
            frame.AddRange(tweens);
            foreach (var t in frame)
            {
                if (t.active) { t.Advance(dt); }
            }
            frame.Clear();
        }

        /// <summary>Kills every tween silently.</summary>
        internal static void Reset()
        {
            foreach (var t in tweens) { t.active = false; }
            tweens.Clear();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : System.Math.Max(loops, -1);
            t.loopType = loopType;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Exact at p = 1, so a finished tween holds its end value.</summary>
        internal static float L(float a, float b, float p)
        {
            return p == 1f ? b : a + (b - a) * p;
        }

        private static Vector3 L(Vector3 a, Vector3 b, float p) => new Vector3(L(a.x, b.x, p), L(a.y, b.y, p), L(a.z, b.z, p));

        private static Tweener Make(object target, float duration, System.Action<float> apply, Ease ease = Ease.OutQuad)
            => DOTween.Add(new Tweener { apply = apply, ease = ease }, target, duration);

        /// <summary>
        /// Like the other shortcuts in this stub, it takes its start value at the call, not on the
        /// tween's first update as DOTween does.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.position;
            return Make(target, duration, p => target.position = L(start, endValue, p));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.localScale;
            return Make(target, duration, p => target.localScale = L(start, endValue, p));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            float start = target.localScale.x;
            return Make(target, duration, p =>
            {
                var s = target.localScale;
                target.localScale = new Vector3(L(start, endValue, p), s.y, s.z);
            });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float start = target.localPosition.x;
            return Make(target, duration, p =>
            {
                var v = target.localPosition;
                target.localPosition = new Vector3(L(start, endValue, p), v.y, v.z);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float start = target.localPosition.y;
            return Make(target, duration, p =>
            {
                var v = target.localPosition;
                target.localPosition = new Vector3(v.x, L(start, endValue, p), v.z);
            });
        }

        /// <summary>
        /// Moves in x and y through ten random points around start of decaying distance, ending
        /// exactly at start.
        /// </summary>
        private static System.Func<float, Vector3> Shake(Vector3 start, float strength)
        {
            const int n = 10;
            var points = new Vector3[n + 1];
            for (int i = 0; i <= n; i++)
            {
                float angle = UnityEngine.Random.Range(0f, 2f * System.MathF.PI);
                float size = i == 0 ? 0f : strength * (n - i) / n;
                points[i] = new Vector3(start.x + System.MathF.Cos(angle) * size, start.y + System.MathF.Sin(angle) * size, start.z);
            }
            return p =>
            {
                float x = System.Math.Clamp(p, 0f, 1f) * n;
                int i = System.Math.Min((int)x, n - 1);
                return p >= 1f ? start : L(points[i], points[i + 1], x - i);
            };
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength)
        {
            var shake = Shake(target.localScale, strength);
            return Make(target, duration, p => target.localScale = shake(p), Ease.Linear);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength)
        {
            var shake = Shake(target.localPosition, strength);
            return Make(target, duration, p => target.localPosition = shake(p), Ease.Linear);
        }

        /// <summary>Swings toward punch and back with a decaying size, ending at the start.</summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration)
        {
            var start = target.localPosition;
            return Make(target, duration, p =>
            {
                float q = System.Math.Clamp(p, 0f, 1f);
                float k = q >= 1f ? 0f : (1f - q) * System.MathF.Sin(q * 3.5f * System.MathF.PI);
                target.localPosition = new Vector3(start.x + punch.x * k, start.y + punch.y * k, start.z + punch.z * k);
            }, Ease.Linear);
        }

        private static Color WithAlpha(Color c, float a) => new Color(c.r, c.g, c.b, a);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float start = target.color.a;
            return Make(target, duration, p => target.color = WithAlpha(target.color, L(start, endValue, p)));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float start = target.color.a;
            return Make(target, duration, p => target.color = WithAlpha(target.color, L(start, endValue, p)));
        }

        /// <summary>
        /// Adds the change toward endValue to the colour it started from; a colour set by others
        /// meanwhile becomes the new base, so their change is kept.
        /// </summary>
        public static Tweener DOBlendableColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color start = target.color, baseColor = start, last = start;
            float applied = 0f;
            bool Same(Color a, Color b) => a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
            Color At(Color c, float p) => Same(c, start) ? new Color(L(c.r, endValue.r, p), L(c.g, endValue.g, p), L(c.b, endValue.b, p), L(c.a, endValue.a, p))
                : new Color(c.r + (endValue.r - start.r) * p, c.g + (endValue.g - start.g) * p, c.b + (endValue.b - start.b) * p, c.a + (endValue.a - start.a) * p);
            return Make(target, duration, p =>
            {
                if (!Same(target.color, last)) { baseColor = At(target.color, -applied); }
                applied = p;
                target.color = last = At(baseColor, p);
            });
        }
    }
}
