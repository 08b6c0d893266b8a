// Stand-in for UnityEngine's object model: Object (destroyed == null), GameObject, Component, Behaviour,
// the serialization attributes and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public class Object
    {
        private string m_Name = string.Empty;
        // True once the engine knows the object (created by it) and until it is destroyed.
        internal bool m_Alive = true;

        public string name
        {
            get
            {
                Component c = this as Component;
                return c != null && c.m_GameObject != null ? c.m_GameObject.name : m_Name;
            }
            set
            {
                Component c = this as Component;
                if (c != null && c.m_GameObject != null)
                    c.m_GameObject.name = value;
                else
                    m_Name = value;
            }
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || !o.m_Alive;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (ReferenceEquals(o, null) && other != null)
                return false;
            return this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal Object CloneRaw()
        {
            return (Object)MemberwiseClone();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            EngineLoop.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
                go = ((Component)target).gameObject;
            if (go == null)
                return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_DontDestroy = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroy;
        private string m_Tag = "Untagged";

        public GameObject(string name) : this(name, typeof(Transform))
        {
        }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            Transform t = (Transform)EngineLoop.Construct(transformType);
            t.m_GameObject = this;
            m_Components.Add(t);
            EngineLoop.AddRoot(this);
        }

        public Transform transform
        {
            get { return (Transform)m_Components[0]; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted here, unlike Unity, which throws a UnityException when the
            // tag is not defined in the tag manager.
            set { m_Tag = value; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.m_ActiveSelf)
                        return false;
                return m_Alive;
            }
        }

        public void SetActive(bool value)
        {
            if (value == m_ActiveSelf)
                return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now)
                EngineLoop.Activate(this);
            else if (was && !now)
                EngineLoop.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(transform))
                    transform.ReplaceWith((Transform)EngineLoop.Construct(type));
                return transform;
            }
            Component c = (Component)EngineLoop.Construct(type);
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineLoop.Attached(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c.m_Alive && c is T)
                    return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (c.m_Alive && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour) || !c.m_Alive)
                        continue;
                    MethodInfo m = FindReceiver(c.GetType(), methodName, value);
                    if (m == null)
                        continue;
                    received = true;
                    EngineLoop.Call(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        private static MethodInfo FindReceiver(Type type, string methodName, object value)
        {
            MethodInfo noArgs = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        return m;
                    if (ps.Length == 0 && noArgs == null)
                        noArgs = m;
                }
            }
            return noArgs;
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject root in EngineLoop.RootObjects)
            {
                GameObject found = Find(root.transform, parts, rooted);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static GameObject Find(Transform t, string[] parts, bool rootOnly)
        {
            if (!t.gameObject.m_ActiveSelf)
                return null;
            if (t.name == parts[0])
            {
                Transform cur = t;
                for (int i = 1; i < parts.Length && cur != null; i++)
                {
                    Transform next = null;
                    foreach (Transform c in cur.m_Children)
                        if (c.name == parts[i] && c.gameObject.m_ActiveSelf)
                        {
                            next = c;
                            break;
                        }
                    cur = next;
                }
                if (cur != null)
                    return cur.gameObject;
            }
            if (rootOnly)
                return null;
            foreach (Transform c in t.m_Children.ToArray())
            {
                GameObject found = Find(c, parts, false);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// A tag that no active object carries, or that was never defined, gives null in this stub,
        /// unlike Unity, which throws for a tag not defined in the tag manager.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject root in EngineLoop.RootObjects)
            {
                GameObject found = FindTag(root.transform, tag);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static GameObject FindTag(Transform t, string tag)
        {
            if (!t.gameObject.m_ActiveSelf)
                return null;
            if (t.gameObject.m_Tag == tag)
                return t.gameObject;
            foreach (Transform c in t.m_Children.ToArray())
            {
                GameObject found = FindTag(c, tag);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public Component()
        {
            // Components made with `new` instead of AddComponent have no native object: they equal null, as in Unity.
            m_Alive = false;
            if (EngineLoop.s_Constructing == 0)
                Debug.LogWarning("You are trying to create a MonoBehaviour using the 'new' keyword. This is not allowed. (" + GetType().Name + ")");
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject == null ? null : m_GameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            m_GameObject.SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_GameObject.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (value == m_Enabled)
                    return;
                m_Enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && m_Alive && mb.m_Awoken && m_GameObject.activeInHierarchy)
                {
                    if (value)
                        EngineLoop.Awaken(mb);
                    else
                        EngineLoop.Disable(mb);
                }
            }
        }
    }
}
