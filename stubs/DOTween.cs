// Stand-in for the DOTween plug-in (DG.Tweening): tweens of transforms, UI positions, colours and
// values over scaled game time, sequences, eases, loops, delays and callbacks, updated from a
// behaviour of its own. A tween whose target was destroyed is dropped without a word.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Linear, OutQuad, InCubic, InBack, OutBack, OutExpo }

    /// <summary>
    /// Only Restart exists in this stub, unlike DOTween, which also offers Yoyo and Incremental
    /// loops; SetLoops takes the loop type but ignores it, so every loop starts again from the
    /// start values.
    /// </summary>
    public enum LoopType { Restart }

    public abstract class Tween
    {
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true;
        internal UnityEngine.Object target;
        internal TweenCallback onComplete;
        internal Sequence owner;
        internal bool killed, complete, begun;
        float elapsed;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        internal virtual bool TargetLost { get { return !ReferenceEquals(target, null) && !target; } }

        /// <summary>Takes the start values, when the tween first plays.</summary>
        internal virtual void Begin() { }

        /// <summary>Sets the tweened value at eased progress e (0 to 1).</summary>
        internal abstract void Apply(float e);

        /// <summary>Advances a tween that plays on its own; false once it is over.</summary>
        internal bool Advance(float dt)
        {
            if (killed || owner != null) return false;
            if (TargetLost) { killed = true; return false; }
            if (complete) return !autoKill;
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return true;
                dt = -delay;
                delay = 0;
            }
            Goto(elapsed + dt);
            if (complete && autoKill) killed = true;
            return !killed;
        }

        /// <summary>Moves to a time (loops included) and says OnComplete on reaching the end.</summary>
        internal void Goto(float time)
        {
            elapsed = Math.Min(time, FullDuration);
            if (!begun) { begun = true; Begin(); }
            Render(elapsed);
            if (elapsed >= FullDuration && !complete)
            {
                complete = true;
                onComplete?.Invoke();
            }
        }

        internal void Restart()
        {
            elapsed = 0;
            complete = false;
        }

        internal virtual void Render(float time)
        {
            float local = LocalTime(time, out int loop);
            Apply(Evaluate(ease, duration <= 0 ? 1 : local / duration));
        }

        /// <summary>The time within the current loop, which is counted in loop.</summary>
        internal float LocalTime(float time, out int loop)
        {
            if (duration <= 0 || time >= FullDuration) { loop = Math.Max(0, loops - 1); return duration; }
            loop = (int)(time / duration);
            return time - loop * duration;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1f + c3 * (t - 1f) * (t - 1f) * (t - 1f) + c1 * (t - 1f) * (t - 1f);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                default: return 1f - (1f - t) * (1f - t);
            }
        }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) Goto(FullDuration);
            killed = true;
        }

        public float Elapsed(bool includeLoops = true)
        {
            return includeLoops ? elapsed : LocalTime(elapsed, out int loop);
        }

        public float ElapsedPercentage(bool includeLoops = true)
        {
            if (duration <= 0) return 1f;
            return includeLoops ? elapsed / FullDuration : LocalTime(elapsed, out int loop) / duration;
        }

        public bool IsComplete() { return complete; }
    }

    public sealed class Tweener : Tween
    {
        readonly Action begin;
        readonly Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
        }

        internal override void Begin() { begin(); }
        internal override void Apply(float e) { apply(e); }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float start, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        readonly HashSet<int> done = new HashSet<int>();
        int renderedLoop;

        internal Sequence() { ease = Ease.Linear; }

        internal override bool TargetLost { get { return items.Any(i => i.tween != null && i.tween.TargetLost); } }

        public Sequence Append(Tween t)
        {
            t.owner = this;
            items.Add((duration, t, null));
            duration += t.delay + t.FullDuration;
            t.delay = 0;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add((duration, null, callback));
            return this;
        }

        internal override void Apply(float e) { }

        internal override void Render(float time)
        {
            float local = LocalTime(time, out int loop);
            if (loop != renderedLoop)
            {
                // Finish the loop that was playing, then start the next from the top.
                Play(duration);
                done.Clear();
                foreach (var item in items) item.tween?.Restart();
                renderedLoop = loop;
            }
            Play(duration <= 0 ? 0 : Evaluate(ease, local / duration) * duration);
        }

        void Play(float at)
        {
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (at < item.start || done.Contains(i)) continue;
                if (item.callback != null) { done.Add(i); item.callback(); continue; }
                item.tween.Goto(at - item.start);
                if (item.tween.complete) done.Add(i);
            }
        }
    }

    /// <summary>Plays the tweens that run on their own, once a frame on scaled time.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        internal readonly List<Tween> tweens = new List<Tween>();

        void Update()
        {
            foreach (Tween t in tweens.ToArray())
                if (!t.Advance(Time.deltaTime)) tweens.Remove(t);
        }
    }

    public static class DOTween
    {
        static DOTweenComponent runner;

        internal static T Add<T>(T tween) where T : Tween
        {
            if (!runner) runner = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            runner.tweens.Add(tween);
            return tween;
        }

        internal static Tweener Make(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            return Add(new Tweener(target, duration, begin, apply));
        }

        /// <summary>Kills the tweens that play on their own with this target.</summary>
        internal static int Kill(UnityEngine.Object target, bool complete)
        {
            if (!runner) return 0;
            Tween[] found = runner.tweens.Where(t => ReferenceEquals(t.target, target) && !t.killed).ToArray();
            foreach (Tween t in found) t.Kill(complete);
            return found.Length;
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int from = 0;
            return Make(null, duration, () => from = getter(), e => setter((int)Math.Round(from + (endValue - from) * e)));
        }

        /// <summary>Shakes a value around where it was; it ends there.</summary>
        public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength)
        {
            Vector3 from = Vector3.zero;
            return Make(null, duration, () => from = getter(), e => setter(from + ShakeOffset(e, strength, 10)));
        }

        /// <summary>
        /// The offset follows fixed sine and cosine waves, so each shake with the same strength and
        /// vibrato traces the same path, unlike DOTween, which shakes in random directions.
        /// </summary>
        internal static Vector3 ShakeOffset(float e, float strength, int vibrato)
        {
            float fade = strength * (1f - e);
            float phase = e * vibrato * 2f * Mathf.PI;
            return new Vector3(Mathf.Sin(phase) * fade, Mathf.Cos(phase * 1.3f) * fade * 0.5f, Mathf.Sin(phase * 0.7f) * fade) * (e >= 1f ? 0f : 1f);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        /// <summary>Amplitude and period shape elastic and back eases, which this game does not use with them.</summary>
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float e) { return a + (b - a) * e; }

        /// <summary>
        /// The snapping argument is ignored here, as it is in DOJump and DOAnchorPos, unlike
        /// DOTween, which rounds the tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Make(t, duration, () => from = t.position, e => t.position = Vector3.LerpUnclamped(from, endValue, e));
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Make(t, duration, () => from = t.position.y, e => t.position = new Vector3(t.position.x, Lerp(from, endValue, e), t.position.z));
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Make(t, duration, () => from = t.localPosition.y, e => t.localPosition = new Vector3(t.localPosition.x, Lerp(from, endValue, e), t.localPosition.z));
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Make(t, duration, () => from = t.localScale, e => t.localScale = Vector3.LerpUnclamped(from, endValue, e));
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(Vector3.one * endValue, duration); }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Make(t, duration, () => from = t.localScale.y, e => t.localScale = new Vector3(t.localScale.x, Lerp(from, endValue, e), t.localScale.z));
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
        {
            Quaternion from = Quaternion.identity;
            return DOTween.Make(t, duration, () => from = t.rotation, e => t.rotation = Quaternion.Slerp(from, Quaternion.Euler(endValue), e));
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration)
        {
            return t.DOLocalRotateQuaternion(Quaternion.Euler(endValue), duration);
        }

        public static Tweener DOLocalRotateQuaternion(this Transform t, Quaternion endValue, float duration)
        {
            Quaternion from = Quaternion.identity;
            return DOTween.Make(t, duration, () => from = t.localRotation, e => t.localRotation = Quaternion.Slerp(from, endValue, e));
        }

        /// <summary>Turns to face a point, which is fixed when the tween starts.</summary>
        public static Tweener DOLookAt(this Transform t, Vector3 towards, float duration)
        {
            Quaternion from = Quaternion.identity, to = Quaternion.identity;
            return DOTween.Make(t, duration,
                () => { from = t.rotation; to = Quaternion.LookRotation(towards - t.position); },
                e => t.rotation = Quaternion.Slerp(from, to, e));
        }

        /// <summary>Moves to endValue in numJumps hops of height jumpPower; the ease drives the travel.</summary>
        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            Tweener tween = null;
            tween = DOTween.Make(t, duration, () => from = t.position, e =>
            {
                float hop = tween.ElapsedPercentage() * numJumps;
                hop -= (float)Math.Floor(hop);
                if (tween.ElapsedPercentage() >= 1f) hop = 0;
                t.position = Vector3.LerpUnclamped(from, endValue, e) + Vector3.up * jumpPower * Mathf.Sin(hop * Mathf.PI);
            });
            return tween;
        }

        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Make(t, duration, () => from = t.localPosition, e => t.localPosition = from + DOTween.ShakeOffset(e, strength, vibrato));
        }

        /// <summary>Springs the scale out by punch and back, vibrato times; it ends where it began.</summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Make(t, duration, () => from = t.localScale,
                e => t.localScale = from + punch * (Mathf.Sin(e * Mathf.PI * Math.Max(1, vibrato)) * (1f - e * elasticity * 0.5f)) * (e >= 1f ? 0f : 1f));
        }

        public static int DOKill(this Transform t, bool complete = false) { return DOTween.Kill(t, complete); }

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 from = Vector2.zero;
            return DOTween.Make(t, duration, () => from = t.anchoredPosition, e => t.anchoredPosition = from + (endValue - from) * e);
        }

        public static Tweener DOColor(this Image image, Color endValue, float duration)
        {
            Color from = Color.white;
            return DOTween.Make(image, duration, () => from = image.color, e => image.color = Color.Lerp(from, endValue, e));
        }
    }
}
