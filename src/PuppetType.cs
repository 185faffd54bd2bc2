// The kind of a puppet. The kinds from HEADGEAR on are the ones that attach to other puppets when
// dropped on them (scr_inventory.DoDropCheck).
public enum PuppetType
{
	PROPS,
	SCENERY,
	SOCIAL,
	HEADGEAR,
	ITEMS,
	CHARACTERS,
	CLOTHING
}
