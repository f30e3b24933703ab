// Stand-in for UnityEngine's coroutine types (Unity engine, absent here): Coroutine, YieldInstruction and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal WaitKind m_WaitKind;
        internal double m_WaitUntil;
        internal int m_WaitFrame;
        internal bool m_Done;
        internal List<Coroutine> m_Waiters;
    }

    internal enum WaitKind
    {
        NextFrame,
        Seconds,
        FixedUpdate,
        EndOfFrame,
        Coroutine
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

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

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone
        {
            // Fixed at true in this stub, whereas Unity reports false until the operation has
            // finished.
            get { return true; }
        }
    }
}
