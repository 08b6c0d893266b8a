// Stand-in for UnityEngine.MonoBehaviour and its coroutines (Coroutine, WaitForSeconds, CustomYieldInstruction),
// plus Invoke and print.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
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

        public void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_ResumeAt;
        internal int m_StepFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        // Whether what the coroutine waits for is over.
        internal bool Ready()
        {
            if (m_StepFrame == Time.frameCount)
                return false;
            if (m_Wait is WaitForSeconds)
                return Time.time >= m_ResumeAt;
            if (m_Wait is CustomYieldInstruction)
                return !((CustomYieldInstruction)m_Wait).keepWaiting;
            if (m_Wait is Coroutine)
                return ((Coroutine)m_Wait).m_Done;
            return true;
        }

        // Runs the routine up to its next yield (into nested routines too).
        internal void Step()
        {
            m_StepFrame = Time.frameCount;
            m_Wait = null;
            while (!m_Done)
            {
                if (m_Stack.Count == 0)
                {
                    EngineLoop.Finish(this);
                    EngineLoop.ResumeWaiters(this);
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    EngineLoop.Finish(this);
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction))
                {
                    m_Stack.Push((IEnumerator)y);
                    continue;
                }
                m_Wait = y;
                if (y is WaitForSeconds)
                    m_ResumeAt = Time.time + ((WaitForSeconds)y).m_Seconds;
                return;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_OnEnableCalled;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Start(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Start((IEnumerator)m.Invoke(this, null), methodName);
        }

        private Coroutine Start(IEnumerator routine, string methodName)
        {
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || !m_Alive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            EngineLoop.s_Coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in EngineLoop.s_Coroutines.ToArray())
                if (c.m_Owner == this && c.m_Routine == routine)
                    EngineLoop.Finish(c);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this)
                EngineLoop.Finish(routine);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in EngineLoop.s_Coroutines.ToArray())
                if (c.m_Owner == this && c.m_MethodName == methodName)
                    EngineLoop.Finish(c);
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.s_Invokes.Add(new EngineLoop.Timer { Owner = this, Method = methodName, Due = Time.time + time });
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
