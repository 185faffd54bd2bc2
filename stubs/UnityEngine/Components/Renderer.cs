// Stand-in for Unity's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer) and SortingLayer: draw nothing; keep materials, sprite, colour, order, points; material(s) reads make the renderer's own copies as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] shared = new Material[1];

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set
			{
				if (shared.Length == 0)
					shared = new Material[1];
				shared[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = (Material[])value.Clone(); }
		}

		public Material material
		{
			get
			{
				if (shared.Length == 0)
					shared = new Material[1];
				return Own(0);
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < shared.Length; i++)
					Own(i);
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; }
		}

		// This renderer's own copy of the material in slot i (a blank material if the slot is empty). A copy of this
		// renderer (Instantiate) shares the materials and makes its own copies in turn.
		private Material Own(int i)
		{
			if ((object)shared[i] == null || shared[i].m_OwnerId != GetInstanceID())
			{
				Material copy = (object)shared[i] == null ? new Material() : new Material(shared[i]);
				if ((object)shared[i] != null)
					copy.name = shared[i].name + " (Instance)";
				copy.m_OwnerId = GetInstanceID();
				shared[i] = copy;
			}
			return shared[i];
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
	}

	public class LineRenderer : Renderer
	{
		private Vector3[] points = new Vector3[2];

		public int positionCount
		{
			get { return points.Length; }
			set { Array.Resize(ref points, Math.Max(value, 0)); }
		}

		public void SetPositions(Vector3[] positions)
		{
			Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
		}

		public Vector3 GetPosition(int index) { return points[index]; }
	}

	public struct SortingLayer
	{
		private static readonly List<string> names = new List<string> { "Default" };

		// A layer's id: 0 for "Default", and each other name keeps the id it was first given.
		public static int NameToID(string name)
		{
			if (!names.Contains(name))
				names.Add(name);
			return names.IndexOf(name);
		}
	}
}
