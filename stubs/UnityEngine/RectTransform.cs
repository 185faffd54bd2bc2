// Stand-in for Unity's RectTransform: a Transform with UI anchors, pivot and size (anchoredPosition is kept in localPosition).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
		internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		Rect ParentRect()
		{
			RectTransform p = m_Parent as RectTransform;
			return (object)p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
		}

		// The point of the parent's rect that anchoredPosition is measured from.
		Vector2 AnchorReference()
		{
			Rect pr = ParentRect();
			Vector2 a = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
			return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
		}

		public Vector2 anchoredPosition
		{
			get { Vector2 r = AnchorReference(); return new Vector2(m_LocalPosition.x - r.x, m_LocalPosition.y - r.y); }
			set { Vector2 r = AnchorReference(); m_LocalPosition = new Vector3(r.x + value.x, r.y + value.y, m_LocalPosition.z); }
		}
		public Vector3 anchoredPosition3D
		{
			get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, m_LocalPosition.z); }
			set { anchoredPosition = new Vector2(value.x, value.y); m_LocalPosition.z = value.z; }
		}

		public Vector2 anchorMin { get { return m_AnchorMin; } set { Vector2 a = anchoredPosition; m_AnchorMin = value; anchoredPosition = a; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { Vector2 a = anchoredPosition; m_AnchorMax = value; anchoredPosition = a; } }
		public Vector2 pivot { get { return m_Pivot; } set { Vector2 a = anchoredPosition; m_Pivot = value; anchoredPosition = a; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

		public Rect rect
		{
			get
			{
				Rect pr = ParentRect();
				Vector2 size = new Vector2(m_SizeDelta.x + pr.width * (m_AnchorMax.x - m_AnchorMin.x), m_SizeDelta.y + pr.height * (m_AnchorMax.y - m_AnchorMin.y));
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

	}
}
