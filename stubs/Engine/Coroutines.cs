// Stand-in for the game engine's coroutine and async-operation types (not the real engine library).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the things a coroutine can yield to wait.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine; yield it to wait until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal bool m_Done;
        internal int m_ResumeFrame;
        internal double m_ResumeTime = double.NegativeInfinity;
        internal Coroutine m_WaitingOn;
        internal CustomYieldInstruction m_Custom;
        internal AsyncOperation m_Async;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }
    }

    /// <summary>Resumes the coroutine in the first frame at which Time.time has moved on this far.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>A yield that keeps the coroutine waiting while keepWaiting is true (checked each frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>
    /// An operation that ends in a later frame. completed is raised on the main thread when it ends;
    /// a handler added after that is called at once.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_Completed;
        internal bool m_IsDone;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone) value(this);
                else m_Completed += value;
            }
            remove
            {
                m_Completed -= value;
            }
        }

        internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            Action<AsyncOperation> handlers = m_Completed;
            m_Completed = null;
            if (handlers == null) return;
            try
            {
                handlers(this);
            }
            catch (Exception e)
            {
                EngineRuntime.ReportException(e);
            }
        }
    }
}
