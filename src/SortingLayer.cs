using System.Collections.Generic;

// A front-to-back order of sortable objects. Index 0 is the front. Each object gets a depth offset:
// the back one sits at the start position and every object further forward one step (plus the
// thickness of the one behind it) nearer the puppeteer. Indexes handed out start at startIndex, so
// that the indexes of two layers (scene and backdrop) don't mix.
public class SortingLayer
{
	private float startPosition;
	private float step;
	private int startIndex;

	private List<scr_ISceneSortable> objects = new List<scr_ISceneSortable>();

	public SortingLayer(float startPosition, float step, int startIndex)
	{
		this.startPosition = startPosition;
		this.step = step;
		this.startIndex = startIndex;
	}

	public void AddObject(scr_ISceneSortable sortable)
	{
		if (sortable == null || objects.Contains(sortable))
		{
			return;
		}

		objects.Insert(0, sortable);
		UpdateOffsets();
	}

	public void RemoveObject(scr_ISceneSortable sortable)
	{
		if (objects.Remove(sortable))
		{
			UpdateOffsets();
		}
	}

	public int GetIndex(scr_ISceneSortable sortable)
	{
		int index = objects.IndexOf(sortable);

		if (index < 0)
		{
			return -1;
		}

		return startIndex + index;
	}

	public void MoveToIndex(scr_ISceneSortable sortable, int index)
	{
		if (!objects.Remove(sortable))
		{
			return;
		}

		index -= startIndex;
		objects.Insert(UnityEngine.Mathf.Clamp(index, 0, objects.Count), sortable);
		UpdateOffsets();
	}

	public void MoveObjectForward(scr_ISceneSortable sortable)
	{
		int index = GetIndex(sortable);

		if (index > startIndex)
		{
			MoveToIndex(sortable, index - 1);
		}
	}

	public void MoveObjectBackward(scr_ISceneSortable sortable)
	{
		int index = GetIndex(sortable);

		if (index >= 0)
		{
			MoveToIndex(sortable, index + 1);
		}
	}

	public void MoveToFront(scr_ISceneSortable sortable)
	{
		MoveToIndex(sortable, startIndex);
	}

	public void MoveToBack(scr_ISceneSortable sortable)
	{
		MoveToIndex(sortable, startIndex + objects.Count);
	}

	/// <summary>
	/// The offset just in front of the front object.
	/// </summary>
	public float GetNextPosition()
	{
		float position = startPosition;

		for (int i = objects.Count - 1; i >= 0; i--)
		{
			position += step + objects[i].Thickness;
		}

		return position;
	}

	private void UpdateOffsets()
	{
		float position = startPosition;

		for (int i = objects.Count - 1; i >= 0; i--)
		{
			objects[i].SetOffset(position);
			position += step + objects[i].Thickness;
		}
	}
}
