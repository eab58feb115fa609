// Stand-in for the tween library (DG.Tweening): tweens, sequences and eases driven by the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only part of DOTween's Ease set is here; the library also has InQuad, InElastic, InBounce
    /// and many others.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InExpo, OutExpo, InBack, OutBack, OutElastic, OutBounce }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal const float Eps = 1e-5f;
        internal object target;
        internal float delay, duration, elapsed, overshoot = 1.70158f, period;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal Action onComplete, onStart, onPlay;
        internal bool killed, paused, started, completed, fresh = true;
        internal int frame = -1;

        internal Tween() { DOTween.tweens.Add(this); }

        internal float FullDuration { get { return delay + duration * Math.Max(loops, 1); } }

        // Moves the tween's clock by dt: waits the delay, starts, applies the value, completes.
        internal void Update(float dt)
        {
            if (killed) return;
            if (target is UnityEngine.Object o && o == null) { killed = true; return; }
            elapsed += dt;
            if (elapsed + Eps < delay) return;
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
                // onPlay fires once, with onStart, when the delay has passed. DOTween also fires
                // OnPlay each time a paused tween is played again, and Play in this stub does not.
                onPlay?.Invoke();
                if (killed) return;
            }
            float t = Math.Max(0f, elapsed - delay);
            bool done = loops >= 0 && t + Eps >= duration * loops;
            int loop = done ? loops - 1 : duration > 0f ? (int)(t / duration) : 0;
            Goto(done ? duration : t - loop * duration, loop);
            if (done) Complete();
        }

        internal void Complete()
        {
            completed = true;
            onComplete?.Invoke();
            if (completed) KillTween(false);
        }

        internal virtual void KillTween(bool complete)
        {
            if (killed) return;
            if (complete && !completed)
            {
                if (!started) { started = true; Startup(); }
                Goto(duration, Math.Max(loops, 1) - 1);
                Complete();
            }
            killed = true;
        }

        internal virtual void Startup() { }

        internal abstract void Goto(float time, int loop);
    }

    public class Tweener : Tween
    {
        internal Func<Action<float>> setup;
        private Action<float> apply;

        internal Tweener() { }

        public float easeOvershootOrAmplitude { set { overshoot = value; } }

        internal override void Startup() { apply = setup(); }

        internal override void Goto(float time, int loop)
        {
            float p = duration > 0f ? Math.Min(1f, time / duration) : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1f - p;
            apply(Eases.Evaluate(ease, p, overshoot, period));
        }
    }

    public sealed class Sequence : Tween
    {
        private class Item
        {
            public float at;
            public Tween tween;
            public Action callback;
            public bool fired;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastStart;

        internal Sequence() { ease = Ease.Linear; }

        internal void Add(Tween t, Action callback, float at)
        {
            if (t != null)
            {
                DOTween.tweens.Remove(t);
                duration = Math.Max(duration, at + t.FullDuration);
            }
            int i = items.FindLastIndex(x => x.at <= at) + 1;
            items.Insert(i, new Item { at = at, tween = t, callback = callback });
            lastStart = at;
        }

        internal void Join(Tween t) { Add(t, null, lastStart); }

        internal void AppendInterval(float interval) { duration += interval; }

        /// <summary>
        /// The loop number and the sequence's own ease go unused, so children get the sequence's
        /// raw time on every loop. DOTween eases a sequence's whole timeline and plays a Yoyo loop
        /// of it backwards.
        /// </summary>
        internal override void Goto(float time, int loop)
        {
            foreach (Item it in items.ToList())
            {
                if (time + Eps < it.at) continue;
                if (it.tween == null)
                {
                    if (!it.fired) { it.fired = true; it.callback(); }
                }
                else if (!it.tween.killed) it.tween.Update(time - it.at - it.tween.elapsed);
                if (killed) return;
            }
        }

        internal override void KillTween(bool complete)
        {
            base.KillTween(complete);
            foreach (Item it in items) it.tween?.KillTween(false);
        }
    }

    internal static class Eases
    {
        private const float Pi = (float)Math.PI;

        internal static float Evaluate(Ease e, float t, float a, float p)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - MathF.Cos(t * Pi / 2f);
                case Ease.OutSine: return MathF.Sin(t * Pi / 2f);
                case Ease.InOutSine: return (1f - MathF.Cos(Pi * t)) / 2f;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
                case Ease.InExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
                case Ease.InBack: return t * t * ((a + 1f) * t - a);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((a + 1f) * u + a) + 1f; }
                case Ease.OutElastic:
                {
                    if (t <= 0f || t >= 1f) return t;
                    if (p <= 0f) p = 0.3f;
                    float s;
                    if (a < 1f) { a = 1f; s = p / 4f; }
                    else s = p / (2f * Pi) * MathF.Asin(1f / a);
                    return a * MathF.Pow(2f, -10f * t) * MathF.Sin((t - s) * 2f * Pi / p) + 1f;
                }
                default:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Player.FrameUpdate += Update;
            Player.FrameReset += tweens.Clear;
        }

        // Tweens created this frame start now with no time passed; ones created by callbacks run in a later round.
        private static void Update(float dt)
        {
            for (int round = 0; round < 20; round++)
            {
                List<Tween> batch = tweens.Where(t => t.frame != Player.FrameCount).ToList();
                if (batch.Count == 0) break;
                foreach (Tween t in batch)
                {
                    t.frame = Player.FrameCount;
                    if (t.paused || !tweens.Contains(t)) continue;
                    float step = t.fresh ? 0f : dt;
                    t.fresh = false;
                    try { t.Update(step); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                tweens.RemoveAll(t => t.killed);
            }
        }

        public static bool IsTweening(object target)
        {
            // A paused tween counts as not tweening here. DOTween's one-argument IsTweening counts
            // any active tween, paused or not.
            return tweens.Any(t => ReferenceEquals(t.target, target) && !t.killed && !t.paused);
        }

        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in tweens.Where(t => ReferenceEquals(t.target, target) && !t.killed).ToList())
            {
                t.KillTween(complete);
                n++;
            }
            return n;
        }

        public static Sequence Sequence() { return new Sequence(); }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, Action callback)
        {
            return new Tweener { duration = delay, setup = () => p => { }, onComplete = callback };
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) { s.Add(t, null, s.duration); return s; }

        public static Sequence AppendCallback(this Sequence s, Action callback) { s.Add(null, callback, s.duration); return s; }

        public static Sequence AppendInterval(this Sequence s, float interval) { s.AppendInterval(interval); return s; }

        public static Sequence Join(this Sequence s, Tween t) { s.Join(t); return s; }

        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }

        public static T OnPlay<T>(this T t, Action action) where T : Tween { t.onPlay = action; return t; }

        public static T OnStart<T>(this T t, Action action) where T : Tween { t.onStart = action; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetEase<T>(this T t, Ease ease, float overshootOrAmplitude, float period) where T : Tween
        {
            t.ease = ease; t.overshoot = overshootOrAmplitude; t.period = period;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            // The count is stored as given, while DOTween turns 0 into 1 and any value below -1
            // into -1. Here 0 completes as soon as the delay has passed, and every negative count
            // loops without end.
            t.loops = loops; t.loopType = loopType;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t) { return t != null && !t.killed; }

        public static bool IsPlaying(this Tween t) { return t != null && !t.killed && !t.paused; }

        public static void Kill(this Tween t, bool complete = false) { t?.KillTween(complete); }

        public static void Pause(this Tween t) { if (t != null) t.paused = true; }

        public static void Play(this Tween t) { if (t != null) t.paused = false; }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (t == null || t.killed) return;
            if (changeDelayTo >= 0f) t.delay = changeDelayTo;
            t.elapsed = includeDelay ? 0f : t.delay;
            t.completed = t.paused = false;
            if (t.started) t.Goto(0f, 0);
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new Wait { tween = t }; }

        private sealed class Wait : CustomYieldInstruction
        {
            public Tween tween;

            public override bool keepWaiting { get { return tween != null && !tween.killed; } }
        }
    }
}
