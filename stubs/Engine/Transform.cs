// Stand-in for the game engine's transforms (not the real engine library): a parent/child
// hierarchy with local position, rotation and scale, and UI rect transforms.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation, scale and place in the hierarchy of a game object.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return m_Parent; }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>
        /// Moves this transform under p (null for a root). With worldPositionStays the world
        /// position and scale are kept. Objects that become active or inactive get OnEnable/OnDisable.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == (object)m_Parent) return;
            for (Transform t = p; (object)t != null; t = t.m_Parent)
            {
                if ((object)t == this) return;
            }
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            if ((object)m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if ((object)p != null) p.m_Children.Add(this);
            if (worldPositionStays)
            {
                rotation = worldRot;
                Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
                position = worldPos;
            }
            EngineRuntime.RefreshHierarchy(gameObject);
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public Quaternion localRotation
        {
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        /// <summary>Scale in the world, the product of the scales up the hierarchy (rotation ignored).</summary>
        public Vector3 lossyScale
        {
            get
            {
                if ((object)m_Parent == null) return m_LocalScale;
                return Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
            }
        }

        public Quaternion rotation
        {
            get
            {
                if ((object)m_Parent == null) return m_LocalRotation;
                return m_Parent.rotation * m_LocalRotation;
            }
            set
            {
                if ((object)m_Parent == null) m_LocalRotation = value;
                else m_LocalRotation = Quaternion.Inverse(m_Parent.rotation) * value;
            }
        }

        /// <summary>World position: the parent's position plus its rotated, scaled local position.</summary>
        public Vector3 position
        {
            get { return TransformPoint(Vector3.zero); }
            set
            {
                if ((object)m_Parent == null)
                {
                    m_LocalPosition = value;
                    return;
                }
                m_LocalPosition = m_Parent.InverseTransformPoint(value);
            }
        }

        public Vector3 TransformPoint(Vector3 localPoint)
        {
            Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, localPoint);
            if ((object)m_Parent == null) return p;
            return m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 worldPoint)
        {
            Vector3 p = (object)m_Parent == null ? worldPoint : m_Parent.InverseTransformPoint(worldPoint);
            p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        public Transform Find(string n)
        {
            foreach (Transform c in m_Children)
            {
                if (c.name == n) return c;
            }
            return null;
        }
    }

    /// <summary>
    /// Transform of a UI element. anchoredPosition is the local position's x and y (anchors are
    /// stored but do not move the element); the size is sizeDelta, widened by the parent's size
    /// for stretched anchors.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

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

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }

        /// <summary>Lower-left corner relative to the anchors; setting it moves that edge only.</summary>
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 change = value - offsetMin;
                m_SizeDelta -= change;
                anchoredPosition += Vector2.Scale(change, Vector2.one - m_Pivot);
            }
        }

        /// <summary>Upper-right corner relative to the anchors; setting it moves that edge only.</summary>
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 change = value - offsetMax;
                m_SizeDelta += change;
                anchoredPosition += Vector2.Scale(change, m_Pivot);
            }
        }

        /// <summary>The element's rectangle in its own space, with the pivot at the origin.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta;
                RectTransform p = m_Parent as RectTransform;
                if ((object)p != null)
                {
                    size += Vector2.Scale(m_AnchorMax - m_AnchorMin, p.rect.size);
                }
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>
        /// Fills the four world corners: bottom-left, top-left, top-right, bottom-right.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
        }

        /// <summary>Takes over another rect's local placement and layout (used by Instantiate).</summary>
        internal void CopyLayoutFrom(RectTransform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
            m_AnchorMin = other.m_AnchorMin;
            m_AnchorMax = other.m_AnchorMax;
            m_SizeDelta = other.m_SizeDelta;
            m_Pivot = other.m_Pivot;
        }
    }
}
