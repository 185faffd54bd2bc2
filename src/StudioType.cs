//The kind of studio, saved as "PuppetFever-studio-type" (0 on your own, 1 with an audience).
public enum StudioType
{
	THEATER,
	AUDIENCE
}
