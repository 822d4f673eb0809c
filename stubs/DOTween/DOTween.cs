// Stand-in for the DOTween tween library (DG.Tweening): tweens and sequences that really run, advanced each frame by a hidden kept object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options { class Imported { } }

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();
    public interface IDOTweenInit { }
    /// <summary>
    /// Only these seven eases exist here, where DOTween offers many more, such as the Sine, Expo,
    /// Back and InOut families; Unset, like any value without its own case, falls to the OutQuad
    /// formula in Eases.Apply.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad, InCubic, OutCubic, OutElastic, OutBounce }
    /// <summary>
    /// DOTween's Incremental mode, which adds each loop's change onto the last, is absent here;
    /// only Restart and Yoyo can be played.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal float amplitude = 1.70158f, period;
        internal bool relative, started, killed, inSequence;
        internal TweenCallback onComplete;

        internal abstract void Begin();
        /// <summary>Puts the tween at a position of one loop (0..duration); forward tells the direction of play.</summary>
        internal abstract void Evaluate(float position, bool forward);

        /// <summary>Moves the tween to a total elapsed time; true when it has ended.</summary>
        internal bool GoTo(float time)
        {
            if (!started) { started = true; Begin(); }
            elapsed = time;
            if (duration <= 0f) { Evaluate(duration, true); return loops != -1; }
            int loop = (int)(time / duration);
            bool done = loops != -1 && loop >= loops;
            if (done) loop = loops - 1;
            float pos = done ? duration : time - loop * duration;
            if (loopType == LoopType.Restart && loop > 0 && pos < duration) Evaluate(0f, false);
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            Evaluate(back ? duration - pos : pos, !back);
            return done;
        }
    }

    public class Tweener : Tween
    {
        internal Action begin;
        internal Action<float> apply;
        internal override void Begin() => begin();
        internal override void Evaluate(float position, bool forward) => apply(Eases.Apply(ease, duration <= 0f ? 1f : position / duration, amplitude, period));
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween tween, TweenCallback call)> items = new List<(float, Tween, TweenCallback)>();
        internal float lastAppend;
        float position;

        internal Sequence() { ease = Ease.Linear; }
        internal override void Begin() { position = 0f; }

        internal override void Evaluate(float to, bool forward)
        {
            var order = forward ? items : Enumerable.Reverse(items).ToList();
            foreach (var (at, tween, call) in order)
            {
                if (call != null)
                {
                    if (forward && position <= at && to >= at && !(position == at && at > 0f)) call();
                    continue;
                }
                if (!tween.started && to < at) continue;
                if (!tween.started) { tween.started = true; tween.Begin(); }
                tween.Evaluate(Math.Clamp(to - at, 0f, tween.duration), forward);
            }
            position = to;
        }
    }

    static class Eases
    {
        internal static float Apply(Ease ease, float t, float amplitude, float period)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.OutElastic:
                    {
                        if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                        float p = period == 0f ? 0.3f : period, a = amplitude, s;
                        if (a < 1f) { a = 1f; s = p / 4f; }
                        else s = p / (2f * (float)Math.PI) * (float)Math.Asin(1f / a);
                        return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * (2 * Math.PI) / p) + 1f;
                    }
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return -t * (t - 2f);
            }
        }
    }

    /// <summary>The hidden object's script that advances every running tween each frame.</summary>
    class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Advance(Time.deltaTime);
    }

    public class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        static GameObject runner;

        /// <summary>
        /// Init ignores every argument and returns null here, whereas DOTween's Init sets the
        /// library up and returns an object for chaining further settings, so nothing can be
        /// chained on this result.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => null;

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(runner);
                runner.AddComponent<DOTweenComponent>();
            }
            running.Add(t);
        }

        internal static void Advance(float dt)
        {
            foreach (var t in running.ToList())
            {
                if (t.killed || t.inSequence) { running.Remove(t); continue; }
                if (t.target is UnityEngine.Object o && o == null) { t.killed = true; running.Remove(t); continue; }
                if (t.GoTo(t.elapsed + dt)) Complete(t);
            }
        }

        internal static void Complete(Tween t)
        {
            t.killed = true;
            running.Remove(t);
            t.onComplete?.Invoke();
        }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Add(s);
            return s;
        }

        internal static Tweener Make<T>(object target, DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var tw = new Tweener { target = target, duration = duration };
            T start = default, to = end;
            tw.begin = () => { start = get(); to = tw.relative ? add(start, end) : end; };
            tw.apply = e => set(lerp(start, to, e));
            Add(tw);
            return tw;
        }

        internal static Tweener Float(object target, DOGetter<float> get, DOSetter<float> set, float end, float duration) =>
            Make(target, get, set, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        internal static Tweener Vector(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration) =>
            Make(target, get, set, end, duration, Vector3.Lerp, (a, b) => a + b);
        internal static Tweener Colour(object target, DOGetter<Color> get, DOSetter<Color> set, Color end, float duration) =>
            Make(target, get, set, end, duration, Color.Lerp, (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => Float(null, getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) => Vector(null, getter, setter, endValue, duration);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween { t.ease = ease; t.amplitude = amplitude; t.period = period; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            t.inSequence = true;
            DOTween.running.Remove(t);
            s.items.Add((atPosition, t, null));
            s.duration = Math.Max(s.duration, atPosition + t.duration * Math.Max(1, t.loops));
            return s;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.lastAppend = s.duration;
            return s.Insert(s.duration, t);
        }

        public static Sequence Join(this Sequence s, Tween t) => s.Insert(s.lastAppend, t);

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.items.Add((s.duration, null, callback));
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t.killed) return;
            if (complete) { t.GoTo(t.loops == -1 ? t.duration : t.duration * t.loops); DOTween.Complete(t); }
            else { t.killed = true; DOTween.running.Remove(t); }
        }

        /// <summary>
        /// With infinite loops (-1) this gives the length of one loop, where DOTween gives
        /// infinity; loops of 1 or less also give one loop.
        /// </summary>
        public static float Duration(this Tween t, bool includeLoops = true) => includeLoops && t.loops > 1 ? t.duration * t.loops : t.duration;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this Material target, Color endValue, string property, float duration) =>
            DOTween.Colour(target, () => target.GetColor(property), c => target.colors[property] = c, endValue, duration);
        public static Tweener DOFloat(this Material target, float endValue, string property, float duration) =>
            DOTween.Float(target, () => target.GetFloat(property), f => target.SetFloat(property, f), endValue, duration);
        /// <summary>
        /// The snapping argument is ignored here and in every other shortcut that takes it; in
        /// DOTween, true rounds each tweened value to a whole number.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Vector(target, () => target.position, v => target.position = v, endValue, duration);
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Float(target, () => target.position.x, f => target.position = new Vector3(f, target.position.y, target.position.z), endValue, duration);
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Float(target, () => target.position.y, f => target.position = new Vector3(target.position.x, f, target.position.z), endValue, duration);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Float(target, () => target.localPosition.y, f => target.localPosition = new Vector3(target.localPosition.x, f, target.localPosition.z), endValue, duration);
        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Float(target, () => target.localPosition.z, f => target.localPosition = new Vector3(target.localPosition.x, target.localPosition.y, f), endValue, duration);
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion from = Quaternion.identity, to = Quaternion.Euler(endValue.x, endValue.y, endValue.z);
            var tw = DOTween.Float(target, () => 0f, t => target.rotation = Quaternion.Slerp(from, to, t), 1f, duration);
            var begin = tw.begin;
            tw.begin = () => { from = target.rotation; begin(); };
            return tw;
        }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);
        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            DOTween.Float(target, () => target.localScale.y, f => target.localScale = new Vector3(target.localScale.x, f, target.localScale.z), endValue, duration);

        /// <summary>Shakes the scale toward the punch and back, vibrato times, fading out to the start value.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 start = Vector3.one;
            var tw = DOTween.Float(target, () => 0f, t =>
            {
                float swing = (float)Math.Sin(t * Math.PI * Math.Max(1, vibrato)) * (1f - t);
                if (swing < 0f) swing *= elasticity;
                target.localScale = start + punch * swing;
            }, 1f, duration);
            tw.ease = Ease.Linear;
            var begin = tw.begin;
            tw.begin = () => { start = target.localScale; begin(); };
            return tw;
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            var mine = DOTween.running.Where(t => ReferenceEquals(t.target, target) && !t.killed).ToList();
            foreach (var t in mine) t.Kill(complete);
            return mine.Count;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            DOTween.Colour(target, () => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOColor(this Text target, Color endValue, float duration) =>
            DOTween.Colour(target, () => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOFade(this Text target, float endValue, float duration) =>
            DOTween.Float(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration);
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Float(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.Float(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration);
    }
}
