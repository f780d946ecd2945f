// Stand-in for Unity's coroutine types: Coroutine, the yield instructions and AsyncOperation. The Engine
// steps running coroutines once a frame, after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Waiting;
        internal float m_ResumeAt;
        internal int m_YieldFrame;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>
    /// Neither class carries data. The Engine resumes them like a plain one-frame yield, in the
    /// coroutine pass after Update. Unity instead resumes them after rendering or after the next
    /// FixedUpdate.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < m_Until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>An operation that finishes later; whoever runs it calls Finish.</summary>
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_Completed;
        public bool isDone { get; private set; }
        /// <summary>
        /// Settable here, and Finish sets it to 1. In Unity, progress is read-only and reported by
        /// the engine.
        /// </summary>
        public float progress { get; set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else m_Completed += value; }
            remove => m_Completed -= value;
        }
        public void Finish()
        {
            if (isDone) return;
            isDone = true;
            progress = 1f;
            m_Completed?.Invoke(this);
        }
    }
}
