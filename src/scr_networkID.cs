// Hands out the ids of the networked puppet copies on the host, counting up from 1 (0 is no puppet).
public class scr_networkID
{
	private uint nextID = 1;

	public uint GetID()
	{
		return nextID++;
	}
}
