// Stand-in for Unity's Physics queries: rays, boxes and spheres cast against the enabled, active colliders' world bounds (no simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Every query builds its hit list from the colliders that pass IsHittable and sorts it by
	/// distance. Box and sphere casts both become a swept axis-aligned box, so a sphere cast acts
	/// as a cube.
	/// </summary>
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		// Every hit, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				RaycastHit h;
				if (RayHit(c, ray, maxDistance, out h)) hits.Add(h);
			}
			// Unity's RaycastAll returns its hits in no set order; this stub sorts them nearest
			// first.
			hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
			return hits.ToArray();
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }

		// A box swept along direction: the hit bounds grow by the box's world extents; colliders it overlaps at the start report distance 0.
		public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask)
		{
			Vector3 ext = Vector3.zero;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = orientation * new Vector3((i & 1) != 0 ? halfExtents.x : -halfExtents.x, (i & 2) != 0 ? halfExtents.y : -halfExtents.y, (i & 4) != 0 ? halfExtents.z : -halfExtents.z);
				ext = Vector3.Max(ext, new Vector3(Math.Abs(corner.x), Math.Abs(corner.y), Math.Abs(corner.z)));
			}
			return SweepAll(center, ext, direction, maxDistance, layerMask);
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			return SweepAll(origin, new Vector3(radius, radius, radius), direction, maxDistance, layerMask);
		}

		static RaycastHit[] SweepAll(Vector3 center, Vector3 extents, Vector3 direction, float maxDistance, int layerMask)
		{
			Ray ray = new Ray(center, direction);
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				b.extents = b.extents + extents;
				RaycastHit h = new RaycastHit();
				h.m_Collider = c;
				if (b.Contains(center))
				{
					h.m_Distance = 0f;
					h.m_Point = Vector3.zero;
					hits.Add(h);
					continue;
				}
				float d;
				if (b.IntersectRay(ray, out d) && d <= maxDistance)
				{
					h.m_Distance = d;
					h.m_Point = c.bounds.ClosestPoint(ray.GetPoint(d));
					hits.Add(h);
				}
			}
			hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
			return hits.ToArray();
		}

		static List<Collider> Colliders(int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in EngineLoop.FindObjects(typeof(Collider), false, false))
			{
				Collider c = (Collider)o;
				if (c.IsHittable(layerMask)) list.Add(c);
			}
			return list;
		}

		// A ray against one collider's bounds; like Unity, a ray starting inside the shape does not hit it.
		internal static bool RayHit(Collider c, Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 lc, ls;
			if (!c.LocalBox(out lc, out ls)) return false;
			Bounds b = c.bounds;
			if (b.Contains(ray.origin)) return false;
			float d;
			if (!b.IntersectRay(ray, out d) || d > maxDistance) return false;
			hit.m_Collider = c;
			hit.m_Distance = d;
			hit.m_Point = ray.GetPoint(d);
			return true;
		}
	}
}
