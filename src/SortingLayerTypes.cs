// The layer a story scene puppet sorts in: the scene (foreground) or the backdrop behind it.
public enum SortingLayerTypes
{
	SCENE,
	BACKGROUND
}
