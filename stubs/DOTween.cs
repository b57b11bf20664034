// Stand-in for DOTween (DG.Tweening: Transform.DOScale, DOKill, Tween/Tweener, SetEase, OnComplete,
// Ease):
// own plain code so the project's scripts run outside Unity.
// A tween runs from the frame it is made: once each frame, after Update and coroutines
// (PlayerLoop.OnFrame), it advances by Time.deltaTime (scaled, as DOTween's default update). Its
// start value is taken on its first step; each step sets the value to
// start + (end - start) * ease(elapsed / duration); when elapsed reaches the duration the value is
// the end value and the OnComplete callback runs. A tween whose target was destroyed stops
// without completing; so does one that DOKill stops. Several tweens on one target all run, in the
// order they were made.
// The default ease is OutQuad, as DOTween's.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { OutQuad, InBack, OutBack }

    public abstract class Tween
    {
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool killed;
        internal bool startedUp;

        /// <summary>The object the tween changes; when it is destroyed the tween stops.</summary>
        internal abstract UnityEngine.Object Target { get; }
        internal abstract void Startup();
        internal abstract void Apply(float easedT);

        internal Tween(float duration)
        {
            this.duration = duration;
            TweenRunner.Add(this);
        }

        /// <summary>One frame's step; true when the tween is finished (completed or stopped).</summary>
        internal bool Step(float dt)
        {
            if (killed) return true;
            if (Target == null) { killed = true; return true; }
            if (!startedUp) { startedUp = true; Startup(); }
            elapsed += dt;
            float t = duration <= 0f ? 1f : Math.Min(elapsed / duration, 1f);
            Apply(t >= 1f ? 1f : Evaluate(ease, t));
            if (t < 1f) return false;
            killed = true;
            onComplete?.Invoke();
            return true;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack:
                {
                    float u = t - 1f;
                    return u * u * ((s + 1f) * u + s) + 1f;
                }
                default: return -t * (t - 2f); // OutQuad
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(float duration) : base(duration) { }
    }

    internal sealed class ScaleTweener : Tweener
    {
        private readonly Transform target;
        private readonly Vector3 end;
        private Vector3 start;

        internal ScaleTweener(Transform target, Vector3 end, float duration) : base(duration)
        {
            this.target = target;
            this.end = end;
        }

        internal override UnityEngine.Object Target => target;
        internal override void Startup() => start = target.localScale;
        internal override void Apply(float k) => target.localScale = start + (end - start) * k;
    }

    /// <summary>Advances the live tweens once each frame.</summary>
    internal static class TweenRunner
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked) { hooked = true; PlayerLoop.OnFrame += Update; }
            tweens.Add(t);
        }

        /// <summary>Stops the tweens of target where they are.</summary>
        internal static void Kill(UnityEngine.Object target)
        {
            foreach (var t in tweens) if (t.Target == target) t.killed = true;
        }

        private static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in tweens.ToArray())
            {
                bool done;
                try { done = t.Step(dt); }
                catch (Exception e) { Debug.LogException(e); done = true; t.killed = true; }
                if (done) tweens.Remove(t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => new ScaleTweener(target, endValue, duration);

        public static void DOKill(this Component target) => TweenRunner.Kill(target);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }
    }
}
