// Stand-in-only frame loop of the engine stand-in: runs what Unity's player loop runs (scene loads, Start, Update,
// coroutines, Invoke, tweens, end-of-frame Destroy) and the Awake/OnEnable/OnDisable/OnDestroy messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal sealed class Timer
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
        }

        private sealed class Doomed
        {
            public Object Target;
            public float Due;
        }

        internal static int s_Constructing;
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Timer> s_Invokes = new List<Timer>();
        private static readonly List<GameObject> s_Roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Doomed> s_Destroy = new List<Doomed>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static List<MonoBehaviour> s_Pending = new List<MonoBehaviour>();
        private static int s_Defer;

        public static event Action<float> Tick;

        public static IEnumerable<GameObject> RootObjects
        {
            get { return s_Roots.FindAll(g => g.m_Alive); }
        }

        public static void RunFrame(float deltaTime)
        {
            SceneManager.LoadPending();
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;

            MonoBehaviour[] behaviours = s_Behaviours.ToArray();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.m_Started || !Live(mb))
                    continue;
                mb.m_Started = true;
                IEnumerator routine = Message(mb, "Start") as IEnumerator;
                if (routine != null)
                    mb.StartCoroutine(routine);
            }
            foreach (MonoBehaviour mb in behaviours)
                if (mb.m_Started && Live(mb))
                    Message(mb, "Update");

            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done)
                    continue;
                if (!c.m_Owner.m_Alive || !c.m_Owner.gameObject.activeInHierarchy)
                    Finish(c);
                else if (c.Ready())
                    c.Step();
            }

            foreach (Timer t in s_Invokes.ToArray())
            {
                if (Time.time < t.Due)
                    continue;
                s_Invokes.Remove(t);
                if (!t.Owner.m_Alive)
                    continue;
                MethodInfo m = FindMethod(t.Owner.GetType(), t.Method, 0);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + t.Owner.GetType().Name + "." + t.Method + " couldn't be called.");
                else
                    Call(t.Owner, m, null);
            }

            Action<float> tick = Tick;
            if (tick != null)
            {
                foreach (Action<float> handler in tick.GetInvocationList())
                {
                    try
                    {
                        handler(deltaTime);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.ToString());
                    }
                }
            }

            foreach (Doomed d in s_Destroy.ToArray())
            {
                if (Time.time < d.Due)
                    continue;
                s_Destroy.Remove(d);
                DestroyNow(d.Target);
            }
            s_Behaviours.RemoveAll(mb => !mb.m_Alive);
        }

        public static void Pause(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
        }

        public static void Reset()
        {
            foreach (GameObject root in s_Roots.ToArray())
                DestroyNow(root);
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroy.Clear();
            s_Pending.Clear();
            s_Defer = 0;
            SceneManager.ResetState();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
            Application.HasQuit = false;
        }

        private static bool Live(MonoBehaviour mb)
        {
            return mb.m_Alive && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Alive && mb.gameObject.activeInHierarchy)
                    Message(mb, message, args);
        }

        internal static void AddRoot(GameObject go)
        {
            if (IndexOf(s_Roots, go) < 0)
                s_Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            RemoveRef(s_Roots, go);
        }

        internal static int RootIndex(GameObject go)
        {
            return IndexOf(s_Roots, go);
        }

        // List lookups by reference: a destroyed Object equals every other destroyed one.
        internal static int IndexOf<T>(List<T> list, T item) where T : class
        {
            return list.FindIndex(x => ReferenceEquals(x, item));
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = IndexOf(list, item);
            if (i >= 0)
                list.RemoveAt(i);
        }

        // Creates an engine object (component or transform) as the engine does, so it is not a `new`-made one.
        internal static object Construct(Type type)
        {
            s_Constructing++;
            object o;
            try
            {
                o = Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            finally
            {
                s_Constructing--;
            }
            ((Object)o).m_Alive = true;
            return o;
        }

        internal static void BeginDefer()
        {
            s_Defer++;
        }

        // Ends a scene load or an Instantiate: Awake/OnEnable of what was made, in creation order.
        internal static void EndDefer()
        {
            if (--s_Defer > 0)
                return;
            while (s_Pending.Count > 0)
            {
                List<MonoBehaviour> list = s_Pending;
                s_Pending = new List<MonoBehaviour>();
                foreach (MonoBehaviour mb in list)
                    Awaken(mb);
            }
        }

        internal static void Attached(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
                return;
            if (s_Defer > 0)
                s_Pending.Add(mb);
            else
                Awaken(mb);
        }

        // Awake (once) and OnEnable for a behaviour whose object is active in the hierarchy.
        internal static void Awaken(MonoBehaviour mb)
        {
            if (!mb.m_Alive || !mb.gameObject.activeInHierarchy)
                return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                s_Behaviours.Add(mb);
                Message(mb, "Awake");
                if (!mb.m_Alive || !mb.gameObject.activeInHierarchy)
                    return;
            }
            if (mb.enabled && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                Message(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled)
                return;
            mb.m_OnEnableCalled = false;
            Message(mb, "OnDisable");
        }

        internal static void Activate(GameObject go)
        {
            if (s_Defer > 0)
            {
                Collect(go.transform, s_Pending);
                return;
            }
            ActivateWalk(go.transform);
        }

        private static void Collect(Transform t, List<MonoBehaviour> into)
        {
            foreach (Component c in t.gameObject.m_Components)
                if (c is MonoBehaviour)
                    into.Add((MonoBehaviour)c);
            foreach (Transform child in t.m_Children)
                Collect(child, into);
        }

        private static void ActivateWalk(Transform t)
        {
            GameObject go = t.gameObject;
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour)
                    Awaken((MonoBehaviour)c);
            foreach (Transform child in t.m_Children.ToArray())
                ActivateWalk(child);
        }

        // The object stopped being active in the hierarchy: OnDisable and its coroutines stop, children too.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null)
                    continue;
                Disable(mb);
                StopAll(mb);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf)
                    Deactivate(child.gameObject);
        }

        private static void StopAll(MonoBehaviour mb)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)mb)
                    Finish(c);
        }

        internal static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        // A coroutine that waited for `finished` goes on in the same frame, as in Unity.
        internal static void ResumeWaiters(Coroutine finished)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Wait == finished && !c.m_Done && c.m_StepFrame != Time.frameCount && c.m_Owner.m_Alive && c.m_Owner.gameObject.activeInHierarchy)
                    c.Step();
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj == null)
                return;
            s_Destroy.Add(new Doomed { Target = obj, Due = Time.time + t });
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || !o.m_Alive)
                return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                    Deactivate(go);
                go.transform.Detach();
                List<GameObject> all = new List<GameObject>();
                Gather(go, all);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null && mb.m_Alive && mb.m_Awoken)
                        {
                            StopAll(mb);
                            Message(mb, "OnDestroy");
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components)
                        c.m_Alive = false;
                    g.m_Alive = false;
                }
                return;
            }
            Component comp = o as Component;
            if (comp is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (comp != null)
            {
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null)
                {
                    Disable(mb);
                    StopAll(mb);
                    if (mb.m_Awoken)
                        Message(mb, "OnDestroy");
                }
                if (comp.m_GameObject != null)
                    RemoveRef(comp.m_GameObject.m_Components, comp);
            }
            o.m_Alive = false;
        }

        private static void Gather(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.m_Children)
                Gather(child.gameObject, into);
        }

        // A method of the script class by name and parameter count (private ones and those of base classes too).
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            MethodInfo found;
            if (s_Methods.TryGetValue((type, name, parameters), out found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameters)
                    {
                        found = m;
                        break;
                    }
            s_Methods[(type, name, parameters)] = found;
            return found;
        }

        internal static object Message(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            return m == null ? null : Call(mb, m, args.Length == 0 ? null : args);
        }

        // Calls a script method; an exception is logged, as Unity logs it, and the loop goes on.
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
                return null;
            }
        }
    }
}
