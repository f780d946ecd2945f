// Replacement for DOTween (outside code): tweens, the manager that advances them each frame from a hidden
// "[DOTween]" object, DOTween.To, DOVirtual.DelayedCall and the settings chained on a tween.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// A running tween. It starts on the frame after it is created; its start value is read once its delay
    /// has passed. The value set is start + (end - start) * eased fraction (plus the loop number when Incremental).
    /// </summary>
    public class Tween
    {
        internal object target;
        internal float duration, delay;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool independent, active = true, started;
        internal TweenCallback onUpdate, onComplete;
        internal Action startup;
        internal Action<float> apply;
        internal int createdFrame;
        double elapsed;

        internal Tween() { }

        internal void Step(float dt)
        {
            if (!started)
            {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay;
                Start();
            }
            elapsed += dt;
            if (loops >= 0 && elapsed >= (double)duration * loops) { Finish(); return; }
            int loop = duration > 0f ? (int)(elapsed / duration) : 0;
            Apply(loop, duration > 0f ? (float)((elapsed - (double)loop * duration) / duration) : 1f);
            onUpdate?.Invoke();
        }

        void Start() { started = true; startup?.Invoke(); }

        void Apply(int loop, float fraction)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) fraction = 1f - fraction;
            float p = curve != null ? Easing.Evaluate(curve, fraction) : Easing.Evaluate(ease, fraction);
            if (loopType == LoopType.Incremental) p += loop;
            apply?.Invoke(p);
        }

        /// <summary>Sets the final value, then OnUpdate and OnComplete; the tween is dead from then on.</summary>
        void Finish()
        {
            Apply(loops - 1, 1f);
            active = false;
            onUpdate?.Invoke();
            onComplete?.Invoke();
        }

        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (!complete || loops < 0) { active = false; return; }
            if (!started) Start();
            Finish();
        }
    }

    public sealed class Tweener : Tween
    {
        internal static Tweener Create(object target, float duration, Action startup, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, startup = startup, apply = apply };
            TweenManager.Add(t);
            return t;
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenComponent s_Runner;

        /// <summary>The runner is made on first use, and again after a host reset destroyed it (stale tweens dropped).</summary>
        internal static void Add(Tween t)
        {
            if (s_Runner == null)
            {
                s_Tweens.Clear();
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<DOTweenComponent>();
            }
            t.createdFrame = Time.frameCount;
            s_Tweens.Add(t);
        }

        internal static void Update()
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.active || t.createdFrame == Time.frameCount) continue;
                if (t.target is Object o && !o) { t.active = false; continue; }
                try { t.Step(t.independent ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { t.active = false; Debug.LogException(e); }
            }
            s_Tweens.RemoveAll(t => !t.active);
        }

        internal static int Kill(object target, bool complete)
        {
            int count = 0;
            foreach (var t in s_Tweens.ToArray())
                if (t.active && ReferenceEquals(t.target, target)) { t.DoKill(complete); count++; }
            return count;
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() => TweenManager.Update();
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int from = 0;
            return Tweener.Create(null, duration, () => from = getter(), p => setter((int)Math.Round(from + (endValue - from) * (double)p)));
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls back once after delay seconds, on unscaled time unless ignoreTimeScale is false.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = Tweener.Create(null, delay, null, null);
            t.independent = ignoreTimeScale;
            t.onComplete = callback;
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.curve = animCurve; return t; }
        /// <summary>loops -1 repeats for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween (complete: first sets its end value and calls OnComplete). Safe on null.</summary>
        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);
    }
}
