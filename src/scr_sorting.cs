using System.Collections.Generic;

// The front-to-back order of everything on the stage (puppet groups, mirrored effects): whatever is
// added comes to the front, a held puppet is forced to stay on top until it is let go.
// Index 0 is the front; offsets grow towards the puppeteer.
public class scr_sorting
{
	private const float START_POSITION = 0.0001f;
	private const float STEP = 0.0001f;

	private static scr_sorting instance;
	public static scr_sorting Instance
	{
		get
		{
			if (instance == null)
				instance = new scr_sorting();

			return instance;
		}
	}

	private SortingLayer layer = new SortingLayer(START_POSITION, STEP, 0);
	private List<scr_ISceneSortable> forcedToTop = new List<scr_ISceneSortable>();

	public void AddObject(scr_ISceneSortable sortable)
	{
		layer.AddObject(sortable);
		KeepForcedOnTop();
	}

	public void RemoveObject(scr_ISceneSortable sortable)
	{
		forcedToTop.Remove(sortable);
		layer.RemoveObject(sortable);
	}

	public int GetPositionInLayer(scr_ISceneSortable sortable)
	{
		return layer.GetIndex(sortable);
	}

	public int GetSortIndexOfObject(scr_ISceneSortable sortable)
	{
		return layer.GetIndex(sortable);
	}

	public void MoveToIndex(scr_ISceneSortable sortable, int index)
	{
		layer.MoveToIndex(sortable, index);
		KeepForcedOnTop();
	}

	public void MoveToFront(scr_ISceneSortable sortable)
	{
		layer.MoveToFront(sortable);
		KeepForcedOnTop();
	}

	/// <summary>
	/// Puts an object right behind another one.
	/// </summary>
	public void MoveBehind(scr_ISceneSortable sortable, scr_ISceneSortable inFront)
	{
		int index = layer.GetIndex(sortable);
		int frontIndex = layer.GetIndex(inFront);

		if (index < 0 || frontIndex < 0)
			return;

		// taking the object out moves the ones behind it forward
		if (index < frontIndex)
			frontIndex--;

		layer.MoveToIndex(sortable, frontIndex + 1);
		KeepForcedOnTop();
	}

	public void ForceObjectToTop(scr_ISceneSortable sortable)
	{
		if (!forcedToTop.Contains(sortable))
			forcedToTop.Add(sortable);

		KeepForcedOnTop();
	}

	public void RemoveFromForceObjectToTop(scr_ISceneSortable sortable)
	{
		forcedToTop.Remove(sortable);
	}

	/// <summary>
	/// The depth offset in front of everything on the stage.
	/// </summary>
	public float GetNextSortingPosition()
	{
		return layer.GetNextPosition();
	}

	private void KeepForcedOnTop()
	{
		for (int i = forcedToTop.Count - 1; i >= 0; i--)
		{
			layer.MoveToFront(forcedToTop[i]);
		}
	}
}
