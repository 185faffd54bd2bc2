// Stand-in for Unity's Collider: a shape whose world bounds the Physics casts test (no simulation).
namespace UnityEngine
{
	public abstract class Collider : Component
	{
		internal bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// The shape's box in the object's local space; false when there is no shape.
		internal virtual bool LocalBox(out Vector3 center, out Vector3 size)
		{
			center = Vector3.zero;
			size = Vector3.zero;
			return false;
		}

		// World-space axis-aligned bounds of the shape.
		public Bounds bounds
		{
			get
			{
				Vector3 c, s;
				if (!LocalBox(out c, out s)) return new Bounds(transform.position, Vector3.zero);
				Transform t = transform;
				Vector3 h = s * 0.5f;
				Bounds b = new Bounds(t.TransformPoint(c - h), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
				return b;
			}
		}

		internal bool IsHittable(int layerMask)
		{
			return m_Enabled && !m_Destroyed && gameObject.activeInHierarchy && (layerMask & (1 << gameObject.layer)) != 0;
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!m_Enabled || !gameObject.activeInHierarchy) return false;
			return Physics.RayHit(this, ray, maxDistance, out hitInfo);
		}
	}
}
