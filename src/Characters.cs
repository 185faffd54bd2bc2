//The characters of the masks, by mask index.
public enum Characters
{
	WIZARD,
	SORCERER,
	BIRD,
	TIGER,
	SKELETEON
}
