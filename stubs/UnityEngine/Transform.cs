// Stand-in for UnityEngine.Transform and RectTransform: ordered children, sibling index, Find, and positions
// kept simple (world position = parent position + local position; scale multiplies; angles add).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        [SerializeField]
        private Vector3 m_LocalPosition;
        [SerializeField]
        private Vector3 m_LocalEulerAngles;
        [SerializeField]
        private Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 position
        {
            // The parent's rotation and scale are ignored, whereas Unity applies the parent's full
            // transform, so results agree only under unrotated, unscaled parents.
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
            set { m_LocalPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 eulerAngles
        {
            // Angles are summed axis by axis, whereas Unity composes rotations as quaternions, so
            // the sums match Unity only for turns about a single axis.
            get { return Normalize(WorldAngles()); }
            set { m_LocalEulerAngles = m_Parent == null ? value : value - m_Parent.WorldAngles(); }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(eulerAngles); }
            set { eulerAngles = value.eulerAngles; }
        }

        public void Rotate(Vector3 eulers)
        {
            // Unity's Rotate composes a rotation about the local axes, whereas adding Euler angles
            // gives the same result only when one axis turns.
            m_LocalEulerAngles = m_LocalEulerAngles + eulers;
        }

        private Vector3 WorldAngles()
        {
            return m_Parent == null ? m_LocalEulerAngles : m_Parent.WorldAngles() + m_LocalEulerAngles;
        }

        private static Vector3 Normalize(Vector3 v)
        {
            return new Vector3(Angle(v.x), Angle(v.y), Angle(v.z));
        }

        private static float Angle(float a)
        {
            a %= 360f;
            return a < 0 ? a + 360f : a;
        }

        private static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static float Div(float a, float b)
        {
            return b == 0 ? a : a / b;
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent))
                return;
            for (Transform p = parent; p != null; p = p.m_Parent)
                if (ReferenceEquals(p, this))
                {
                    Debug.LogError("Cannot make " + name + " a child of itself or of its descendant.");
                    return;
                }
            GameObject go = gameObject;
            bool was = go.activeInHierarchy;
            Vector3 pos = position;
            Vector3 angles = WorldAngles();
            Vector3 scale = lossyScale;
            Detach();
            m_Parent = parent;
            if (parent == null)
                EngineLoop.AddRoot(go);
            else
                parent.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                eulerAngles = angles;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool now = go.activeInHierarchy;
            if (!was && now)
                EngineLoop.Activate(go);
            else if (was && !now)
                EngineLoop.Deactivate(go);
        }

        // Removes this transform from its parent's children (or from the root objects).
        internal void Detach()
        {
            if (m_Parent != null)
                EngineLoop.RemoveRef(m_Parent.m_Children, this);
            else if (m_GameObject != null)
                EngineLoop.RemoveRoot(m_GameObject);
            m_Parent = null;
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count)
                throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur.m_Children)
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                if (next == null)
                    return null;
                cur = next;
            }
            return cur;
        }

        public Transform FindChild(string n)
        {
            return Find(n);
        }

        private List<Transform> Siblings()
        {
            return m_Parent != null ? m_Parent.m_Children : null;
        }

        public int GetSiblingIndex()
        {
            return m_Parent != null ? EngineLoop.IndexOf(m_Parent.m_Children, this) : EngineLoop.RootIndex(gameObject);
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = Siblings();
            // A root transform keeps its place here, whereas Unity reorders root objects within
            // the scene.
            if (list == null)
                return;
            EngineLoop.RemoveRef(list, this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        // AddComponent<RectTransform>() on an object with a plain Transform: the new one takes its place.
        internal void ReplaceWith(Transform t)
        {
            GameObject go = m_GameObject;
            t.m_GameObject = go;
            t.m_Parent = m_Parent;
            t.m_LocalPosition = m_LocalPosition;
            t.m_LocalEulerAngles = m_LocalEulerAngles;
            t.m_LocalScale = m_LocalScale;
            t.m_Children = m_Children;
            foreach (Transform c in m_Children)
                c.m_Parent = t;
            if (m_Parent != null)
                m_Parent.m_Children[EngineLoop.IndexOf(m_Parent.m_Children, this)] = t;
            go.m_Components[0] = t;
            m_Children = new List<Transform>();
            m_Alive = false;
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField]
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField]
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField]
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField]
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        // The anchored position is kept as the x and y of the local position.
        public Vector2 anchoredPosition
        {
            // Unity computes the anchored position relative to the anchors and pivot, so it
            // generally differs from the local position; here the two are the same value.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
