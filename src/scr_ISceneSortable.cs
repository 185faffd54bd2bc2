// Something that takes a place in the front-to-back order of the stage (scr_sorting) or of a story
// scene (SortingLayer): the layer hands it its depth offset whenever the order changes.
public interface scr_ISceneSortable
{
	/// <summary>
	/// The depth the item takes up in its layer's order.
	/// </summary>
	float Thickness { get; set; }

	void SetOffset(float offset);
}
