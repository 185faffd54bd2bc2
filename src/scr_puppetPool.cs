/*
 * Scene-wide registry of network puppets that keeps a single instance and destroys any later copy
 * in Awake. AddPuppet stores a puppet and raises OnPuppetAdded with its object ID, and GetPuppet
 * finds one by that ID with a linear search.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;

public class scr_puppetPool : MonoBehaviour
{
	private static scr_puppetPool instance = null;
	public static scr_puppetPool Instance { get{ return instance; } }

	public event Action<uint, scr_networkPuppetTest2> OnPuppetAdded;

	private List<scr_networkPuppetTest2> puppetPool = new List<scr_networkPuppetTest2>();

	private void Awake ()
	{
		if(instance != null)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;
	}

	public void AddPuppet (scr_networkPuppetTest2 puppet)
	{
		puppetPool.Add(puppet);
		if(OnPuppetAdded != null)
			OnPuppetAdded(puppet.GetObjectID(), puppet);
	}

	public scr_networkPuppetTest2 GetPuppet (uint id)
	{
		// Walking backwards lets RemoveAt drop destroyed entries without skipping any; entries
		// below the first match are not pruned.
		for (int i = puppetPool.Count - 1; i >= 0; i--)
		{
			if(puppetPool[i] == null)
				puppetPool.RemoveAt(i);
			else if(puppetPool[i].GetObjectID() == id)
				return puppetPool[i];
		}

		return null;
	}


}
