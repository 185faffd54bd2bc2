// What a held item does when used, sent to the phones with a puppet use event.
public enum SpecialUseType
{
	NONE,
	SWING
}
