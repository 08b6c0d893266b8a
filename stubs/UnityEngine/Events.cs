// Stand-in for UnityEngine.Events: UnityAction, UnityEvent and UnityEvent<T0> with runtime listeners and the
// persistent (Inspector-wired) listeners, added here through the stand-in-only AddPersistentListener.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        private sealed class PersistentCall
        {
            public Object Target;
            public MethodInfo Method;
            public object[] Args;
        }

        private List<PersistentCall> m_Persistent = new List<PersistentCall>();

        // The type of the event's argument, or null for an event without one.
        internal abstract Type ArgumentType { get; }

        public void AddPersistentListener(Object target, string methodName, params object[] args)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            args = args ?? new object[0];
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != methodName)
                    continue;
                ParameterInfo[] ps = m.GetParameters();
                if (args.Length == 0 && ps.Length == 1 && ArgumentType != null && ps[0].ParameterType.IsAssignableFrom(ArgumentType))
                {
                    m_Persistent.Add(new PersistentCall { Target = target, Method = m, Args = null });
                    return;
                }
                object[] converted = Convert(args, ps);
                if (converted != null)
                {
                    m_Persistent.Add(new PersistentCall { Target = target, Method = m, Args = converted });
                    return;
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no public method " + methodName + " for these arguments");
        }

        private static object[] Convert(object[] args, ParameterInfo[] ps)
        {
            if (args.Length != ps.Length)
                return null;
            object[] result = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                Type pt = ps[i].ParameterType;
                if (args[i] == null ? !pt.IsValueType : pt.IsInstanceOfType(args[i]))
                    result[i] = args[i];
                else if (pt.IsPrimitive && args[i] is IConvertible)
                    result[i] = System.Convert.ChangeType(args[i], pt);
                else
                    return null;
            }
            return result;
        }

        internal void CopyPersistent(UnityEventBase src, Func<Object, Object> remap)
        {
            m_Persistent = new List<PersistentCall>();
            foreach (PersistentCall c in src.m_Persistent)
                m_Persistent.Add(new PersistentCall { Target = remap(c.Target), Method = c.Method, Args = c.Args });
        }

        // Persistent listeners run first, then the runtime ones (as Unity does); exceptions are logged.
        internal void InvokeAll(object[] dynamicArgs, Delegate[] runtime)
        {
            foreach (PersistentCall c in m_Persistent.ToArray())
                if (c.Target != null)
                    Run(() => c.Method.Invoke(c.Target, c.Args ?? dynamicArgs));
            foreach (Delegate d in runtime)
                Run(() => d.DynamicInvoke(dynamicArgs));
        }

        private static void Run(Action call)
        {
            try
            {
                call();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();

        internal override Type ArgumentType
        {
            get { return null; }
        }

        public void AddListener(UnityAction call)
        {
            m_Calls.Add(call);
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        public void Invoke()
        {
            InvokeAll(null, m_Calls.ToArray());
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        internal override Type ArgumentType
        {
            get { return typeof(T0); }
        }

        public void AddListener(UnityAction<T0> call)
        {
            m_Calls.Add(call);
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        public void Invoke(T0 arg0)
        {
            InvokeAll(new object[] { arg0 }, m_Calls.ToArray());
        }
    }
}
