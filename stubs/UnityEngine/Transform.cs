// Part of the stand-in for Unity: Transform and RectTransform (positions and scales, no rotation maths).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component
	{
		internal Transform m_parent;
		internal List<Transform> children = new List<Transform>();
		[SerializeField] internal Vector3 m_localPosition;
		[SerializeField] internal Vector3 m_localScale = Vector3.one;

		internal void CopyFrom(Transform t)
		{
			m_parent = t.m_parent; children = t.children; m_localPosition = t.m_localPosition; m_localScale = t.m_localScale;
			if (m_parent != null) m_parent.children[m_parent.children.IndexOf(t)] = this;
			foreach (Transform c in children) c.m_parent = this;
		}

		public Transform parent { get { return m_parent; } }
		internal Transform root { get { return m_parent == null ? this : m_parent.root; } }
		public Transform GetChild(int index) { return children[index]; }
		internal bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			if (m_parent != null) m_parent.children.Remove(this); else Engine.roots.Remove(gameObject);
			m_parent = p;
			if (p != null) p.children.Add(this); else Engine.AddRoot(gameObject);
			if (worldPositionStays) { position = pos; m_localScale = Div(scale, p == null ? Vector3.one : p.lossyScale); }
			Engine.SyncTree(gameObject);
		}

		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		internal Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }
		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, m_localPosition); }
			set { m_localPosition = m_parent == null ? value : Div(value - m_parent.position, m_parent.lossyScale); }
		}

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.World) position += translation; else m_localPosition += translation;
		}
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }
	}

	public sealed class RectTransform : Transform
	{
		[SerializeField] Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f), m_sizeDelta = new Vector2(100, 100), m_pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin { get { return m_anchorMin; } set { m_anchorMin = value; } }
		public Vector2 anchorMax { get { return m_anchorMax; } set { m_anchorMax = value; } }
		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }

		internal bool FullScreen { get { return m_anchorMin == Vector2.zero && m_anchorMax == Vector2.one; } }

		/// <summary>Size: sizeDelta plus the anchors' share of the parent's size (the screen for a root).</summary>
		public Rect rect
		{
			get
			{
				Vector2 ps = m_parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
				Vector2 size = m_sizeDelta + Vector2.Scale(ps, m_anchorMax - m_anchorMin);
				return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
			}
		}
	}
}
