//The bots, by mask index.
public enum BotCharacter
{
	WIZARD,
	WITCH,
	BIRD,
	TIGER,
	SKELETON
}
