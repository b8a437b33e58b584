// Stand-in for the Unity engine's Transform (Unity 4 API). World position = parent's world position
// + local position scaled by the parent's world scale; rotation is kept but not applied.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Quaternion m_Rotation = Quaternion.identity;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        /// <summary>
        /// rotation and localRotation read and write the same field here. In Unity the world
        /// rotation also takes in the parents' rotations.
        /// </summary>
        public Quaternion rotation { get { return m_Rotation; } set { m_Rotation = value; } }
        public Quaternion localRotation { get { return m_Rotation; } set { m_Rotation = value; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }

        public Vector3 lossyScale
        {
            get
            {
                if (m_Parent == null) { return m_LocalScale; }
                var p = m_Parent.lossyScale;
                return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            }
        }

        public Vector3 position
        {
            get
            {
                if (m_Parent == null) { return m_LocalPosition; }
                var s = m_Parent.lossyScale;
                var l = m_LocalPosition;
                return m_Parent.position + new Vector3(l.x * s.x, l.y * s.y, l.z * s.z);
            }
            set { m_LocalPosition = ToLocal(value); }
        }

        Vector3 ToLocal(Vector3 world)
        {
            if (m_Parent == null) { return world; }
            var s = m_Parent.lossyScale;
            var d = world - m_Parent.position;
            return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        /// <summary>Setting the parent keeps the world position.</summary>
        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                var world = position;
                SetParentRaw(value);
                m_LocalPosition = ToLocal(world);
                if (value == null) { Host.s_Roots.Add(gameObject); } else { Host.s_Roots.Remove(gameObject); }
                Host.Awaken(gameObject);
            }
        }

        internal void SetParentRaw(Transform value)
        {
            if (m_Parent != null) { m_Parent.m_Children.Remove(this); }
            m_Parent = value;
            if (value != null) { value.m_Children.Add(this); }
        }

        /// <summary>Finds a descendant by names down the path ("a/b/c"); null when absent.</summary>
        public Transform FindChild(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.m_Children.Find(c => c.name == part);
                if (current == null) { return null; }
            }
            return current;
        }

        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
    }
}
