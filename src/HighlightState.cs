// The highlight a puppet shows for one hand; a higher state wins over a lower one.
public enum HighlightState
{
	NONE,
	POINT,
	PARENT,
	COMBINE,
	CONFIRM
}
