using UnityEngine;

// Base of a puppet effect (PuppetData's effect lists): made as a child of its puppet, it knows the
// puppet it belongs to (or the networked copy of it on a phone) and is activated and deactivated by
// the puppet with the group the puppet is in.
public class scr_baseEffect : MonoBehaviour
{
	public Vector3 hitSize;

	protected scr_puppet puppetOwner;
	protected scr_puppetGroup effectGroupOwner;
	protected scr_networkPuppetTest2 networkOwner;
	protected Vector2 triggeredPosition;

	public virtual void Initialize(scr_puppet owner)
	{
		puppetOwner = owner;
	}

	public virtual void Initialize(scr_networkPuppetTest2 netOwner)
	{
		networkOwner = netOwner;
	}

	public virtual void Activate(scr_puppetGroup owner, bool fromInventory)
	{
		effectGroupOwner = owner;
	}

	public virtual void Deactivate(bool fromInventory)
	{
	}

	/// <summary>
	/// Where the impact that triggers this effect came from.
	/// </summary>
	public void SetTriggeredPosition(Vector2 position)
	{
		triggeredPosition = position;
	}
}
