// What a combination rule does when one puppet is dropped on another (scr_combinationHandler).
public enum CombinationRuleType
{
	CHANGE_PUPPET,
	CREATE_PUPPET,
	CHANGE_SKIN_TONE,
	PLAY_ANIMATION,
	SWAP_GENDER,
	CHARACTER_CASTS_SPELL
}
