// A small working replacement for the DOTween tween library (DG.Tweening), written for this
// project from the calls the game makes: tweens and sequences that the stand-in player loop
// advances each frame (Host.Frame), with delays, loops (Restart, Yoyo, -1 for ever), eases,
// callbacks, kills and coroutine waits. A tween whose target object has been destroyed is killed,
// as DOTween's safe mode does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these seven eases exist here, where DOTween's Ease has many more.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InBack, OutBack }
    /// <summary>
    /// This stub lacks DOTween's Incremental loop type.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// This stub lacks DOTween's FastBeyond360 and WorldAxisAdd rotate modes.
    /// </summary>
    public enum RotateMode { Fast, LocalAxisAdd }

    public abstract class Tween
    {
        internal object m_Target;
        internal float m_Delay;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal Ease m_Ease = Ease.OutQuad;
        internal TweenCallback m_OnComplete;
        internal bool m_Killed, m_Completed, m_Started, m_Nested;
        internal float m_ElapsedDelay, m_Position;
        internal int m_CompletedLoops;

        /// <summary>One loop, without the delay.</summary>
        internal abstract float Duration { get; }
        internal float FullDuration => m_Loops < 0 ? float.PositiveInfinity : m_Delay + Duration * m_Loops;
        internal bool Finished => m_Killed || m_Completed;

        internal abstract void Startup();
        /// <summary>Moves the loop's own time from a to b (0 to Duration).</summary>
        internal abstract void Run(float from, float to);
        /// <summary>Puts the values back to where the first loop started.</summary>
        internal abstract void Rewind();

        internal void Advance(float dt)
        {
            if (Finished) return;
            if (m_Target is UnityEngine.Object o && !o) { m_Killed = true; return; }
            if (!m_Started)
            {
                m_ElapsedDelay += dt;
                if (m_ElapsedDelay < m_Delay) return;
                dt = m_ElapsedDelay - m_Delay;
                m_Started = true;
                Startup();
                Run(0, 0);
            }
            float duration = Duration;
            while (!Finished)
            {
                float end = m_Position + dt;
                if (end < duration) { Run(m_Position, end); m_Position = end; return; }
                Run(m_Position, duration);
                dt = end - duration;
                m_CompletedLoops++;
                if (m_Loops >= 0 && m_CompletedLoops >= m_Loops)
                {
                    m_Completed = true;
                    m_OnComplete?.Invoke();
                    return;
                }
                m_Position = 0;
                if (m_LoopType == LoopType.Restart) Rewind();
                Run(0, 0);
                if (duration <= 0) return;
            }
        }
    }

    /// <summary>Tweens one value: the setup reads the start value when the tween starts and returns the setter for a progress of 0 to 1.</summary>
    public sealed class Tweener : Tween
    {
        readonly Func<Action<float>> m_Setup;
        readonly float m_Duration;
        Action<float> m_Apply;

        internal Tweener(object target, float duration, Func<Action<float>> setup)
        {
            m_Target = target;
            m_Duration = duration;
            m_Setup = setup;
            TweenManager.Add(this);
        }

        internal override float Duration => m_Duration;
        internal override void Startup() => m_Apply = m_Setup();
        internal override void Rewind() => m_Apply(0);

        internal override void Run(float from, float to)
        {
            float t = m_Duration <= 0 ? 1 : to / m_Duration;
            if (m_LoopType == LoopType.Yoyo && m_CompletedLoops % 2 == 1) t = 1 - t;
            m_Apply(Eases.Evaluate(m_Ease, t));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Entry { public float time; public Tween tween; public TweenCallback callback; public bool fired; }

        readonly List<Entry> m_Entries = new List<Entry>();
        float m_Duration, m_LastStart;

        internal Sequence() { m_Ease = Ease.Linear; TweenManager.Add(this); }

        internal override float Duration => m_Duration;

        internal void Insert(float time, Tween tween, TweenCallback callback)
        {
            if (tween != null) tween.m_Nested = true;
            m_Entries.Add(new Entry { time = time, tween = tween, callback = callback });
            m_LastStart = time;
            if (tween != null) m_Duration = Math.Max(m_Duration, time + tween.FullDuration);
        }

        internal void AddInterval(float interval) { m_LastStart = m_Duration; m_Duration += interval; }
        internal float End => m_Duration;
        internal float LastStart => m_LastStart;

        internal override void Startup() { }

        /// <summary>
        /// A sequence's own ease and a Yoyo loop are ignored here: nested tweens always run forward
        /// in linear time, whereas DOTween eases a sequence's whole timeline and plays Yoyo loops
        /// backward.
        /// </summary>
        internal override void Run(float from, float to)
        {
            foreach (var e in m_Entries.ToArray())
            {
                if (Finished) return;
                if (e.time > to + 1e-5f) continue;
                if (e.callback != null)
                {
                    if (!e.fired) { e.fired = true; e.callback(); }
                }
                else e.tween.Advance(to - Math.Max(from, e.time));
            }
        }

        internal override void Rewind()
        {
            for (int i = m_Entries.Count - 1; i >= 0; i--)
            {
                var e = m_Entries[i];
                e.fired = false;
                if (e.tween == null || !e.tween.m_Started || e.tween.m_Killed) continue;
                e.tween.Rewind();
                e.tween.m_Position = 0;
                e.tween.m_CompletedLoops = 0;
                e.tween.m_Completed = false;
            }
        }
    }

    static class Eases
    {
        const float C1 = 1.70158f, C3 = C1 + 1;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case Ease.InBack: return C3 * t * t * t - C1 * t * t;
                case Ease.OutBack: return 1 + C3 * Mathf.Pow(t - 1, 3) + C1 * Mathf.Pow(t - 1, 2);
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    static class TweenManager
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();

        internal static void Add(Tween t) => s_Tweens.Add(t);

        internal static void Tick(float dt)
        {
            foreach (var t in s_Tweens.ToArray())
                if (!t.m_Nested) t.Advance(dt);
            s_Tweens.RemoveAll(t => t.m_Nested || t.Finished);
        }

        internal static int Kill(object target)
        {
            int n = 0;
            foreach (var t in s_Tweens)
                if (!t.m_Nested && !t.Finished && ReferenceEquals(t.m_Target, target)) { t.m_Killed = true; n++; }
            return n;
        }

        internal static void Clear() => s_Tweens.Clear();
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
        internal static void Tick(float dt) => TweenManager.Tick(dt);
        /// <summary>
        /// Empties the list without marking the tweens killed, so a WaitForCompletion on one of
        /// them keeps waiting; DOTween's KillAll kills each tween, which ends such waits.
        /// </summary>
        internal static void KillAll() => TweenManager.Clear();
    }

    sealed class TweenWait : YieldInstruction
    {
        readonly Tween m_Tween;
        internal TweenWait(Tween t) { m_Tween = t; }
        internal override bool KeepWaiting => m_Tween != null && !m_Tween.Finished;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_Loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.m_LoopType = loopType; return t.SetLoops(loops); }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Insert(s.End, t, null); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Insert(s.LastStart, t, null); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Insert(s.End, null, callback); return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Tweens here always run from creation and cannot be paused, so Play does nothing, unlike
        /// DOTween's Play, which resumes a paused tween.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween => t;

        /// <summary>Safe on a null tween, as in DOTween; with complete the tween first jumps to its end.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.Finished) return;
            if (complete && t.m_Loops >= 0) t.Advance(t.FullDuration);
            t.m_Killed = true;
        }

        public static YieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t);
    }

    public static class ShortcutExtensions
    {
        static Tweener To(object target, float duration, Func<Action<float>> setup) => new Tweener(target, duration, setup);

        static Tweener Vector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            To(target, duration, () => { var s = get(); return p => set(Vector3.LerpUnclamped(s, end, p)); });

        static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration) =>
            To(target, duration, () => { var s = get(); return p => set(s + (end - s) * p); });

        public static Tweener DOMove(this Transform t, Vector3 end, float duration) =>
            Vector(t, () => t.position, v => t.position = v, end, duration);

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration) =>
            Vector(t, () => t.localPosition, v => t.localPosition = v, end, duration);

        public static Tweener DOLocalMoveX(this Transform t, float end, float duration) =>
            Float(t, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), end, duration);

        public static Tweener DOLocalMoveY(this Transform t, float end, float duration) =>
            Float(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), end, duration);

        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            Vector(t, () => t.localScale, v => t.localScale = v, end, duration);

        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);

        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            To(t, duration, () =>
            {
                var startRotation = t.localRotation;
                var s = startRotation.eulerAngles;
                if (mode == RotateMode.LocalAxisAdd) return p => t.localRotation = startRotation * Quaternion.Euler(end * p);
                var delta = new Vector3(Mathf.DeltaAngle(s.x, end.x), Mathf.DeltaAngle(s.y, end.y), Mathf.DeltaAngle(s.z, end.z));
                return p => t.localRotation = Quaternion.Euler(s + delta * p);
            });

        /// <summary>Moves to end while jumping numJumps times up to jumpPower above the straight path.</summary>
        public static Tweener DOLocalJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float duration) =>
            To(t, duration, () =>
            {
                var s = t.localPosition;
                return p =>
                {
                    // DOTween's DOLocalJump returns a Sequence; here it is a single linear Tweener
                    // whose height follows 4f(1-f), so f = 0.5 gives the full jumpPower.
                    float f = p * numJumps % 1;
                    t.localPosition = Vector3.LerpUnclamped(s, end, p) + Vector3.up * (jumpPower * 4 * f * (1 - f));
                };
            }).SetEase(Ease.Linear);

        /// <summary>
        /// snapping is ignored here; in DOTween it rounds the values to whole numbers.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration, bool snapping = false) =>
            Vector(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, duration);

        public static Tweener DOAnchorPosX(this RectTransform t, float end, float duration) =>
            Float(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), end, duration);

        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration) =>
            Float(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), end, duration);

        public static Tweener DOFade(this UnityEngine.UI.Image i, float end, float duration) =>
            Float(i, () => i.color.a, a => i.color = new Color(i.color.r, i.color.g, i.color.b, a), end, duration);

        public static Tweener DOFade(this SpriteRenderer r, float end, float duration) =>
            Float(r, () => r.color.a, a => r.color = new Color(r.color.r, r.color.g, r.color.b, a), end, duration);

        public static Tweener DOFillAmount(this UnityEngine.UI.Image i, float end, float duration) =>
            Float(i, () => i.fillAmount, f => i.fillAmount = f, end, duration);

        /// <summary>Kills the tweens whose target is this component (not the ones nested in sequences).</summary>
        public static int DOKill(this Component target, bool complete = false) => TweenManager.Kill(target);
    }
}
