// Stand-in of the Unity engine (UnityEngine.dll): Transform, the hierarchy and
// local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
        internal Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
        internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

        internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.ToWorld(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.ToLocal(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            // Scales multiply axis by axis. Unity works lossyScale out from the world matrix, so
            // under rotated, unevenly scaled parents the two can differ.
            get { return m_Parent == null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get { var m = Matrix4x4.identity; m.SetTRS(position, rotation, lossyScale); return m; }
        }

        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }

        // The world position, rotation and scale stay.
        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                if (value == m_Parent) return;
                for (var p = value; p != null; p = p.m_Parent) if (p == this) return;
                Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
                bool was = m_GameObject.activeInHierarchy;
                if (m_Parent != null) m_Parent.m_Children.Remove(this); else EngineLoop.Roots.Remove(this);
                m_Parent = value;
                if (value != null) value.m_Children.Add(this); else EngineLoop.Roots.Add(this);
                position = pos; rotation = rot;
                var ps = value == null ? new Vector3(1f, 1f, 1f) : value.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                bool now = m_GameObject.activeInHierarchy;
                if (now && !was) EngineLoop.Activate(m_GameObject);
                else if (was && !now) EngineLoop.Deactivate(m_GameObject);
            }
        }

        public void DetachChildren()
        {
            foreach (var c in m_Children.ToArray()) c.parent = null;
        }

        // A name, or a path of names ("a/b/c") below this transform; inactive children too.
        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.m_Children)
                    if (c.m_GameObject.m_Name == part && !c.m_Dead) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        public void Rotate(Vector3 eulerAngles) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulerAngles); }

        public void Translate(Vector3 translation) { position = position + rotation * translation; }

        // ---- math helpers (stand-in only) ----
        Vector3 ToWorld(Vector3 p)
        {
            var r = m_LocalRotation * Mul(m_LocalScale, p) + m_LocalPosition;
            return m_Parent == null ? r : m_Parent.ToWorld(r);
        }

        Vector3 ToLocal(Vector3 w)
        {
            var p = m_Parent == null ? w : m_Parent.ToLocal(w);
            p = Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
    }
}
