using UnityEngine;

// The puppets' data by id for the networked copies (a phone has no inventory): the PuppetData under Resources/Puppets.
public static class scr_networkPuppetContainer
{
	public static PuppetData GetPuppet(int id)
	{
		PuppetData[] puppets = Resources.LoadAll<PuppetData>("Puppets");

		for (int i = 0; i < puppets.Length; i++)
		{
			if (puppets[i].GetID() == id)
				return puppets[i];
		}

		return null;
	}
}
