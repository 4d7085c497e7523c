// Stand-in for the Unity engine: Transform, RectTransform and RectTransformUtility.
// World position = parent's world position + local position; rotation and scale do not carry to children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition;
            set => m_LocalPosition = m_Parent == null ? value : value - m_Parent.position;
        }

        /// <summary>
        /// Reads and writes only the local rotation, whereas Unity's rotation is the world rotation
        /// composed with every parent's.
        /// </summary>
        public Quaternion rotation { get => m_LocalRotation; set => m_LocalRotation = value; }

        // 2D: the setter turns the object around z so that its up axis points along value.
        public Vector3 up
        {
            get => m_LocalRotation * Vector3.up;
            set => m_LocalRotation = Quaternion.Euler(0f, 0f, (float)(Math.Atan2(-value.x, value.y) * 180.0 / Math.PI));
        }

        // Product of the local scales up the chain (used by Physics2D).
        internal Vector3 ScaleProduct
        {
            get
            {
                Vector3 s = m_LocalScale;
                for (Transform t = m_Parent; t != null; t = t.m_Parent)
                {
                    s = new Vector3(s.x * t.m_LocalScale.x, s.y * t.m_LocalScale.y, s.z * t.m_LocalScale.z);
                }
                return s;
            }
        }

        public Transform parent { get => m_Parent; set => SetParent(value); }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public int GetSiblingIndex() => m_Parent != null ? m_Parent.m_Children.IndexOf(this) : Engine.Roots.IndexOf(this);

        // Direct child by name (inactive ones included); "a/b" paths go down level by level.
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.m_GameObject.m_Name == part)
                    {
                        found = child;
                        break;
                    }
                }
                if (found == null)
                {
                    return null;
                }
                current = found;
            }
            return current;
        }

        public Transform FindChild(string n) => Find(n);

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent) || m_Destroyed)
            {
                return;
            }
            for (Transform t = parent; t != null; t = t.m_Parent)
            {
                if (t == this)
                {
                    Debug.LogException(new InvalidOperationException("Cannot make " + name + " a child of itself or of its own child."));
                    return;
                }
            }
            Vector3 world = position;
            bool wasActive = m_GameObject.activeInHierarchy;
            (m_Parent != null ? m_Parent.m_Children : Engine.Roots).Remove(this);
            m_Parent = parent;
            (parent != null ? parent.m_Children : Engine.Roots).Add(this);
            // Only the world position is kept; Unity also adjusts the local rotation and scale so
            // that the world rotation and scale stay the same.
            if (worldPositionStays)
            {
                position = world;
            }
            if (wasActive != m_GameObject.activeInHierarchy)
            {
                Engine.Refresh(m_GameObject);
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        // In the object's own space: the translation is turned by its rotation, then added.
        public void Translate(Vector3 translation)
        {
            m_LocalPosition = m_LocalPosition + m_LocalRotation * translation;
        }

        // Index-based like Unity's: children moved or added while enumerating do not throw.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++)
            {
                yield return m_Children[i];
            }
        }
    }

    // Anchors, pivot and size are plain storage. anchoredPosition is the local position's x/y.
    // rect size = sizeDelta + parent rect size * (anchorMax - anchorMin); without a RectTransform parent the
    // parent size is the screen (1280 x 720); a root object holding a Canvas is always screen sized.
    public sealed class RectTransform : Transform
    {
        [SerializeField] internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Mul(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta = m_SizeDelta - offset;
                anchoredPosition = anchoredPosition + Mul(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Mul(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta = m_SizeDelta + offset;
                anchoredPosition = anchoredPosition + Mul(offset, m_Pivot);
            }
        }

        static Vector2 Mul(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

        Vector2 Size
        {
            get
            {
                RectTransform p = m_Parent as RectTransform;
                Vector2 screen = new Vector2(Screen.width, Screen.height);
                if (p == null && m_GameObject != null && m_GameObject.GetComponent<Canvas>() != null)
                {
                    return screen;
                }
                return m_SizeDelta + Mul(p != null ? p.Size : screen, m_AnchorMax - m_AnchorMin);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 s = Size;
                return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y);
            }
        }

        // Bottom-left, top-left, top-right, bottom-right, around the world position (scale ignored).
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // Rotation is ignored as well, so the corners always form an axis-aligned box, whereas
            // Unity turns them with the transform.
            Rect r = rect;
            Vector3 p = position;
            fourCornersArray[0] = new Vector3(p.x + r.xMin, p.y + r.yMin, p.z);
            fourCornersArray[1] = new Vector3(p.x + r.xMin, p.y + r.yMax, p.z);
            fourCornersArray[2] = new Vector3(p.x + r.xMax, p.y + r.yMax, p.z);
            fourCornersArray[3] = new Vector3(p.x + r.xMax, p.y + r.yMin, p.z);
        }
    }

    public static class RectTransformUtility
    {
        // The rect's world corners, turned into screen pixels by cam (taken as pixels already when cam is null).
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3[] c = new Vector3[4];
            rect.GetWorldCorners(c);
            Vector3 a = cam != null ? cam.WorldToScreenPoint(c[0]) : c[0];
            Vector3 b = cam != null ? cam.WorldToScreenPoint(c[2]) : c[2];
            return screenPoint.x >= Math.Min(a.x, b.x) && screenPoint.x <= Math.Max(a.x, b.x)
                && screenPoint.y >= Math.Min(a.y, b.y) && screenPoint.y <= Math.Max(a.y, b.y);
        }
    }
}
