/*
 * Defines network messages for puppet parenting, animation, item use, skin colour, stamp particles
 * and pick-up and drop events, plus a singleton manager that sends them from the server and
 * applies them on receipt. Server-side callers use the Send methods, which fill a message and
 * broadcast it with NetworkServer.SendToAll. The client handlers registered in Start read the
 * message back and look each puppet up in scr_puppetPool by ID. When a parenting, skin or
 * animation message names a puppet the pool does not hold yet, it is stored in a list and replayed
 * when the pool raises OnPuppetAdded for that ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Tells clients to attach one pooled puppet to another at a numbered attachment point. Deserialize
/// must read the fields in the same order Serialize writes them, or the IDs are swapped.
/// </summary>
public class MsgPuppetParenting : MessageBase
{
    public uint childID;
    public uint parentID;
    public int attachmentIndex;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(childID);
        writer.WritePackedUInt32(parentID);
        // The index travels as a packed unsigned value. A negative index such as -1 becomes
        // 4294967295 under the unchecked cast, and the cast back in Deserialize turns it into -1
        // again.
        writer.WritePackedUInt32((uint)attachmentIndex);
    }

    public override void Deserialize(NetworkReader reader)
    {
        childID = reader.ReadPackedUInt32();
        parentID = reader.ReadPackedUInt32();
        attachmentIndex = (int)reader.ReadPackedUInt32();
    }
}

/// <summary>
/// Carries only the two IDs, since detaching needs no attachment point.
/// </summary>
public class MsgPuppetDeparent : MessageBase
{
    public uint childID;
    public uint parentID;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(childID);
        writer.WritePackedUInt32(parentID);
    }

    public override void Deserialize(NetworkReader reader)
    {
        childID = reader.ReadPackedUInt32();
        parentID = reader.ReadPackedUInt32();
    }
}

public class MsgPuppetAnimation : MessageBase
{
    public uint puppetID;
    public string animation;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(puppetID);
        // The animation name is written as a string after the packed ID, and Deserialize reads it
        // back in that order.
        writer.Write(animation);
    }

    public override void Deserialize(NetworkReader reader)
    {
        puppetID = reader.ReadPackedUInt32();
        animation = reader.ReadString();
    }
}

public class MsgPuppetUse : MessageBase
{
    public uint puppetID;
    public uint itemID;
    public SpecialUseType useType;

    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32(puppetID);
        writer.WritePackedUInt32(itemID);
        // The use type is written as a fixed-width int, not packed, so Deserialize has to read it
        // with ReadInt32 to match.
        writer.Write((int)useType);
    }

    public override void Deserialize(NetworkReader reader)
    {
        puppetID = reader.ReadPackedUInt32();
        itemID = reader.ReadPackedUInt32();
        useType =  (SpecialUseType)reader.ReadInt32();
    }


}

public class MsgPuppeSkin : MessageBase
{
	public uint puppetID;
	/// <summary>
	/// Holds the colour already packed into one uint by scr_cbUtility.PackColor. Receivers turn it
	/// back into a Color with UnpackColor.
	/// </summary>
	public uint color;

	public override void Serialize(NetworkWriter writer)
	{
		writer.WritePackedUInt32(puppetID);
		writer.WritePackedUInt32(color);
	}

	public override void Deserialize(NetworkReader reader)
	{
		puppetID = reader.ReadPackedUInt32();
		color = reader.ReadPackedUInt32();
	}
}

public partial class  MsgStampParticle : MessageBase
{
	/// <summary>
	/// An index passed to scr_networkPuppetContainer.GetPuppet, not a pool ID. The stamp position
	/// is written after it as a full Vector3.
	/// </summary>
	public uint puppetDataID;
	
	public override void Serialize(NetworkWriter writer)
	{
		writer.WritePackedUInt32(puppetDataID);
		writer.Write(position);
	}

	public override void Deserialize(NetworkReader reader)
	{
		puppetDataID = reader.ReadPackedUInt32();
		position = reader.ReadVector3();
	}
}

/// <summary>
/// Shared by the picked-up and dropped messages, which need nothing but the puppet's ID.
/// </summary>
public class MsgPuppetID : MessageBase
{
	public uint puppetID;
	public override void Serialize(NetworkWriter writer)
	{
		writer.WritePackedUInt32(puppetID);
	}

	public override void Deserialize(NetworkReader reader)
	{
		puppetID = reader.ReadPackedUInt32();
	}
}




public class scr_networkPuppetManager : NetworkBehaviour
{
	/// <summary>
	/// Message type IDs registered in Start. Server and clients must agree on them, and each must
	/// differ from the others and from any other handler on the same client.
	/// </summary>
	public const short MSG_PUPPET_PARENT = 1050;
	public const short MSG_PUPPET_DEPARENT = 1055;
	public const short MSG_PUPPET_ANIMATION = 1060;
    public const short MSG_PUPPET_USE = 1065;
	public const short MSG_PUPPET_SKIN = 1070;
	public const short MSG_PUPPET_STAMP_PARTICLE = 1075;
	public const short MSG_PUPPET_SND_PICK_UP = 1080;
	public const short MSG_PUPPET_SND_DROPPED =1085;
	public const short MSG_PUPPET_SND_STAMP = 1090;
	public const short MSG_PUPPET_PICKED_UP = 1100;
	public const short MSG_PUPPET_DROPPED = 1105;
	
	/// <summary>
	/// Holds a parenting message that arrived before its parent or child was in the pool. The IDs
	/// are copied out of the message so that queue searches can match on them directly.
	/// </summary>
	private struct ParentingQueue
    {
        public uint parentID;
        public uint childID;
        public MsgPuppetParenting parentMessage;
    }
	
    public AudioSource sndPickUp; //Play when puppet is picked up. On clip played on both hands
    public AudioSource sndDropped; //Play when puppet is dropped. One clip played on both hands
	public AudioSource sndStamp; // Clip played when stamped. Palce on the puppet
	public AudioSource sndScaleOne; // Clip played when scaled. Place on the puppet
	public AudioSource sndScaleTwo; // Clip played when scaled. Place on the puppet
	public AudioSource sndScaleThree; // Clip played when scaled. Place on the puppet
	public AudioSource sndFlip; //Played when flipped. Can be played by either when playing by hand
	public AudioSource sndPuppetEvent; // The event sound that is played when the service is used.

	//Behaviours used to manage local state of puppets
	private scr_controlHandler controlHandler;
	
    /// <summary>
    /// Pending messages keyed by puppet ID. They are filled by the receive handlers and drained by
    /// OnPuppetAddedToPool.
    /// </summary>
    private List<ParentingQueue> parentingQueue = new List<ParentingQueue>();
    private List<MsgPuppeSkin> skinToneQueue = new List<MsgPuppeSkin>();
	private List<MsgPuppetAnimation> animationQueue = new List<MsgPuppetAnimation>();
	
	private static scr_networkPuppetManager instance = null;

	
    public static scr_networkPuppetManager Instance { get { return instance; } }

	// Use this for initialization
	void Start ()
	{
		// A second manager destroys its own GameObject, so only the first instance registers
		// handlers and serves as Instance.
		if (instance != null)
		{
			Destroy(this.gameObject);
			return;
		}
		
		instance = this;
		
		//Register message handlers.
		NetworkManager.singleton.client.RegisterHandler(MSG_PUPPET_PARENT, this.OnParentReceived);
		NetworkManager.singleton.client.RegisterHandler(MSG_PUPPET_DEPARENT, this.OnDeparentReceived);
		NetworkManager.singleton.client.RegisterHandler(MSG_PUPPET_ANIMATION, this.OnAnimationReceived);
		NetworkManager.singleton.client.RegisterHandler(MSG_PUPPET_USE, this.OnUseReceived);
		NetworkManager.singleton.client.RegisterHandler(MSG_PUPPET_SKIN, this.OnSetSkinToneReceived);
		NetworkManager.singleton.client.RegisterHandler(MSG_PUPPET_STAMP_PARTICLE, this.OnStampParticleReceived);
		NetworkManager.singleton.client.RegisterHandler(MSG_PUPPET_SND_PICK_UP, this.OnMsgPickUpSndReceived);
		NetworkManager.singleton.client.RegisterHandler(MSG_PUPPET_SND_DROPPED, this.OnMsgDroppedSndReceived);
		NetworkManager.singleton.client.RegisterHandler(MSG_PUPPET_SND_STAMP, this.OnMsgStampSndReceived);
		NetworkManager.singleton.client.RegisterHandler(MSG_PUPPET_PICKED_UP, this.OnPuppetPickedUpReceived);
		NetworkManager.singleton.client.RegisterHandler(MSG_PUPPET_DROPPED, this.OnPuppetDroppedReceived);


		//Subscribe to pool events
		scr_puppetPool.Instance.OnPuppetAdded += OnPuppetAddedToPool;

		// Marked [Server], so under UNET this does nothing on a pure client. Clients therefore
		// never send the sound messages from controller events.
		SetUpControlHandler();
	}

	[Server]
	private void SetUpControlHandler()
	{
		//Find control handler and subscribe to events. 
		//Only for sending messages.
		controlHandler = FindObjectOfType<scr_controlHandler>();
		
		// Without a controller handler in the scene, no pick-up, drop or stamp sound messages are
		// sent.
		if (controlHandler != null)
		{
			controlHandler.onPuppetPickedUp += OnPickedUpPuppet;
			controlHandler.onPuppetDropped += OnPuppetDropped;
			controlHandler.onPuppetStamped += OnPuppetStamped;
		}
	}
	

	
	private void OnPuppetStamped(scr_controller controller)
	{
		SendStampedMessage();
	}

	private void OnPickedUpPuppet(scr_controller controller)
	{
		SendPickUpMessage();
	}

	private void OnPuppetDropped(scr_controller controller)
	{
		SendDroppedMessage();
	}
	
	/// <summary>
	/// Removing a delegate that was never added is a no-op in C#, so this is harmless for a
	/// duplicate that was destroyed in Start before subscribing.
	/// </summary>
	void OnDestroy()
	{
		if (scr_puppetPool.Instance != null)
		{
			scr_puppetPool.Instance.OnPuppetAdded -= OnPuppetAddedToPool;
		}
	}
	
	
	

	
	#region Sending and recieving messages regarding puppets and their behaviour
	/// <summary>
	/// Each of these three broadcasts an empty message, whose type alone tells clients which sound
	/// to play.
	/// </summary>
	[Server]
	public void SendPickUpMessage()
    {
		NetworkServer.SendToAll(MSG_PUPPET_SND_PICK_UP, new MsgEmpty());
    }
	
	[Server]
	public void SendDroppedMessage()
	{
		NetworkServer.SendToAll(MSG_PUPPET_SND_DROPPED, new MsgEmpty());
	}
	
	[Server]
	public void SendStampedMessage()
	{
		NetworkServer.SendToAll(MSG_PUPPET_SND_STAMP, new MsgEmpty());
	}

    [Server]
    public void SendParentMessage(uint parentObjID, uint childObjID, int attachedIndex)
    {
        MsgPuppetParenting msg = new MsgPuppetParenting();

        msg.parentID = parentObjID;
        msg.childID = childObjID;
        msg.attachmentIndex = attachedIndex;

        NetworkServer.SendToAll(MSG_PUPPET_PARENT, msg);
    }

    [Server]
    public void SendDeparentingMessage(uint parentObjID, uint childObjID)
    {
        MsgPuppetDeparent msg = new MsgPuppetDeparent();

        msg.parentID = parentObjID;
        msg.childID = childObjID;

        NetworkServer.SendToAll(MSG_PUPPET_DEPARENT, msg);
    }

    [Server]
    public void SendAnimationMessage(uint puppetID, string animation)
    {
        MsgPuppetAnimation msg = new MsgPuppetAnimation();

        msg.puppetID = puppetID;
        msg.animation = animation;

        NetworkServer.SendToAll(MSG_PUPPET_ANIMATION, msg);
    }
	
    [Server]
    public void SendPuppetUseEvent(uint puppetID, uint itemID, SpecialUseType useType)
    {
        MsgPuppetUse msg = new MsgPuppetUse();

        msg.puppetID = puppetID;
        msg.useType = useType;
        msg.itemID = itemID;

        NetworkServer.SendToAll(MSG_PUPPET_USE, msg);
    }
	
	[Server]
    public void SendPickedUp(uint puppetID)
	{
        MsgPuppetID msg = new MsgPuppetID();

        msg.puppetID = puppetID;

        NetworkServer.SendToAll(MSG_PUPPET_PICKED_UP, msg);
		
	}
	[Server]
    public void SendDropped(uint puppetID)
	{
        MsgPuppetID msg = new MsgPuppetID();

        msg.puppetID = puppetID;

        NetworkServer.SendToAll(MSG_PUPPET_DROPPED, msg);
	}

	[Server]
	public void SendSkinToneChange(uint puppetID, Color skinTone)
	{
		// The colour is packed into one uint before sending, which keeps the message to two packed
		// integers.
		MsgPuppeSkin msg = new MsgPuppeSkin();

		msg.puppetID = puppetID;
		msg.color = scr_cbUtility.PackColor(skinTone);

		NetworkServer.SendToAll(MSG_PUPPET_SKIN, msg);
	}

	[Server]
	public void SendStampParticle(uint puppetDataID, Vector3 position)
	{
		MsgStampParticle msg = new MsgStampParticle();
		msg.puppetDataID = puppetDataID;
		msg.position = position;
		
		NetworkServer.SendToAll(MSG_PUPPET_STAMP_PARTICLE, msg);
	}

    /// <summary>
    /// Applies parenting at once when both puppets are in the pool. Otherwise the message is
    /// queued, whichever side is missing, and HandleParentingQueue finishes it later.
    /// </summary>
    private void OnParentReceived(NetworkMessage networkMessage)
    {
        MsgPuppetParenting msg = networkMessage.ReadMessage<MsgPuppetParenting>();
		
        scr_networkPuppetTest2 parentPuppet = scr_puppetPool.Instance.GetPuppet(msg.parentID);
        scr_networkPuppetTest2 childPuppet = scr_puppetPool.Instance.GetPuppet(msg.childID);

        if (parentPuppet != null && childPuppet != null)
        {
            parentPuppet.DoParenting(msg.attachmentIndex, childPuppet);
        }
        else {
            ParentingQueue pq = new ParentingQueue();
            pq.parentID = msg.parentID;  
            pq.childID = msg.childID;
            pq.parentMessage = msg;
            parentingQueue.Add(pq);
        }
    }

    private void OnDeparentReceived(NetworkMessage networkMessage)
    {
        MsgPuppetDeparent msg = networkMessage.ReadMessage<MsgPuppetDeparent>();

        scr_networkPuppetTest2 parentPuppet = scr_puppetPool.Instance.GetPuppet(msg.parentID);
        scr_networkPuppetTest2 childPuppet = scr_puppetPool.Instance.GetPuppet(msg.childID);

        // Unlike parenting, a deparent for a puppet not yet in the pool is dropped rather than
        // queued.
        if (parentPuppet != null && childPuppet != null)
        {
            parentPuppet.DoDeparenting(childPuppet);
        }


    }

    private void OnAnimationReceived(NetworkMessage networkMessage)
    {
        MsgPuppetAnimation msg = networkMessage.ReadMessage<MsgPuppetAnimation>();

        scr_networkPuppetTest2 puppet = scr_puppetPool.Instance.GetPuppet(msg.puppetID);

        if (puppet != null){
            puppet.PlayAnimation(msg.animation);
        }
		else 
		{
			// Only the animation name is kept. When the puppet appears, every queued animation for
			// it is played, latest first.
			animationQueue.Add(msg);
		}
    }

    private void OnUseReceived(NetworkMessage networkMessage)
    {
        MsgPuppetUse msg = networkMessage.ReadMessage<MsgPuppetUse>();

        scr_networkPuppetTest2 puppet = scr_puppetPool.Instance.GetPuppet(msg.puppetID);

        if (puppet != null){
            // The swing animation plays on the user puppet for every use type. The item itself is
            // animated only for SWING, and only if it is in the pool.
            puppet.PlayAnimation("Swing Items Both Hands", 1);
            if (msg.useType == SpecialUseType.SWING)
            {
                scr_networkPuppetTest2 item = scr_puppetPool.Instance.GetPuppet(msg.itemID);
                if (item != null)
                    item.StartSwingAnimation();
            }
        }

    }

    private void OnSetSkinToneReceived(NetworkMessage msg)
    {
        MsgPuppeSkin skinMsg = msg.ReadMessage<MsgPuppeSkin>();

        scr_networkPuppetTest2 puppet = scr_puppetPool.Instance.GetPuppet(skinMsg.puppetID);

        if (puppet != null)
        {
            Color skin = scr_cbUtility.UnpackColor(skinMsg.color);
            puppet.SetSkinTone(skin);
        }
        else
        {
            skinToneQueue.Add(skinMsg);
        }

    }

    private void OnStampParticleReceived(NetworkMessage msg)
    {
		// On a host the server instance returns here without reading the message, and neither
		// spawns the particle nor touches the sorting counter.
		if(isServer)
			return;
		
        MsgStampParticle particleMsg = msg.ReadMessage<MsgStampParticle>();

        PuppetData puppetData = scr_networkPuppetContainer.GetPuppet((int)particleMsg.puppetDataID);

        // A particle spawns only for puppet data marked particleAutoDestroy.
        if (puppetData.particleAutoDestroy)
        {
            // Each spawn takes the next sorting position and subtracts it from z. For example,
            // with an offset of 0.02 a stamp at z = 0 spawns at z = -0.02, so successive stamps
            // get separate depths.
            float idOffset = scr_sorting.Instance.GetNextSortingPosition();
            particleMsg.position.z -= idOffset;
            
            Instantiate(puppetData.particleSystem, particleMsg.position, Quaternion.Euler(0,0,0));
        }
    }
	
	private void OnPuppetPickedUpReceived(NetworkMessage msg)
	{
		// These handlers, and the three sound handlers below, skip the server instance and act
		// only on clients.
		if(isServer)
			return;
		
		MsgPuppetID puppetID = msg.ReadMessage<MsgPuppetID>();
		
		scr_networkPuppetTest2 puppet = scr_puppetPool.Instance.GetPuppet(puppetID.puppetID);
		
		if(puppet != null)
			puppet.DoPickUp();
	}
	
	private void OnPuppetDroppedReceived(NetworkMessage msg)
	{
		if(isServer)
			return;
		
		MsgPuppetID puppetID = msg.ReadMessage<MsgPuppetID>();
		
		scr_networkPuppetTest2 puppet = scr_puppetPool.Instance.GetPuppet(puppetID.puppetID);
		
		if(puppet != null)
			puppet.DoDrop();
	}
	
	private void OnMsgPickUpSndReceived(NetworkMessage msg)
	{
		if(isServer)
			return;
		
		// PlayOneShot leaves the source free to overlap repeated pick-ups. The clip comes from the
		// source's own assigned clip.
		sndPickUp.PlayOneShot(sndPickUp.clip);
	}
	
	private void OnMsgDroppedSndReceived(NetworkMessage msg)
	{
		if(isServer)
			return;
		
		sndDropped.PlayOneShot(sndDropped.clip);
	}
	
	private void OnMsgStampSndReceived(NetworkMessage msg)
	{
		if(isServer)
			return;
		
		sndStamp.PlayOneShot(sndStamp.clip);
	}
	
	#endregion
	
	#region Queue manager
	
	/// <summary>
	/// Returns true if the ID appears as either parent or child in any queued parenting entry.
	/// </summary>
	private bool IsPuppetInQueue(uint id)
	{
		foreach (ParentingQueue q in parentingQueue)
		{
			if (q.parentID == id || q.childID == id)
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Counts queued entries, not distinct puppets, so two entries that share a parent count as
	/// two.
	/// </summary>
	public int GetNrPuppetsInParentingQueue()
	{
		if (parentingQueue == null)
			return 0;
		
		return parentingQueue.Count;
	}
	
	/// <summary>
	/// Each queue is checked for the new ID, so one addition can release parenting, skin and
	/// animation messages together.
	/// </summary>
	private void OnPuppetAddedToPool(uint puppetID, scr_networkPuppetTest2 puppet)
    {
        if (parentingQueue.Count > 0)
        {
            HandleParentingQueue(puppetID);
        }
		
		if (skinToneQueue.Count > 0)
		{
			HandleSkinToneQueue(puppetID, puppet);
		}
		
		if(animationQueue.Count > 0)
		{
			HandleAnimationQueue(puppetID, puppet);
		}
		
    }

    private void HandleSkinToneQueue(uint puppetID, scr_networkPuppetTest2 puppet)
	{
		if (skinToneQueue == null || skinToneQueue.Count <= 0)
		    return;
		
		// The loop runs from the end so that RemoveAt does not shift entries that are still to be
		// visited. Every matching entry is applied and removed, so the colour of the
		// lowest-indexed, earliest-queued message is the one that stays.
		for (int i = skinToneQueue.Count - 1; i >= 0; --i)
		{
			if (skinToneQueue[i].puppetID == puppetID)
			{
				Color skin = scr_cbUtility.UnpackColor(skinToneQueue[i].color);
			   puppet.SetSkinTone(skin);
				
				skinToneQueue.RemoveAt(i);
			}
		}
	}
	
	private void HandleAnimationQueue(uint puppetID, scr_networkPuppetTest2 puppet)
	{
		if (animationQueue == null || animationQueue.Count <= 0)
		    return;
		
		for (int i = animationQueue.Count - 1; i >= 0; --i)
		{
			if (animationQueue[i].puppetID == puppetID)
			{
			    puppet.PlayAnimation(animationQueue[i].animation);
				
				animationQueue.RemoveAt(i);
			}
		}
	}
	
    private void HandleParentingQueue(uint puppetID) 
    {
        if (parentingQueue == null || parentingQueue.Count <= 0)
            return;

        // An entry is released only when both of its puppets are present. For example, with parent
        // 3 and child 5 queued, adding 5 finds child 5 but not parent 3, so the entry stays.
        // Adding 3 later resolves both, calls DoParenting and removes the entry.
        for (int i = parentingQueue.Count - 1; i >= 0; --i)
        {

            // Entries that name neither side of the new puppet are skipped without any pool
            // lookups.
            if (parentingQueue[i].childID != puppetID && parentingQueue[i].parentID != puppetID)
                continue;
            
            MsgPuppetParenting msg = parentingQueue[i].parentMessage;
            
            scr_networkPuppetTest2 childPuppet = scr_puppetPool.Instance.GetPuppet(msg.childID);

                if (childPuppet == null)
                    continue;
                
                scr_networkPuppetTest2 parentPuppet = scr_puppetPool.Instance.GetPuppet(msg.parentID);
                
                if (parentPuppet == null)
                    continue;

                parentPuppet.DoParenting(msg.attachmentIndex, childPuppet);
                
                parentingQueue.RemoveAt(i);
                
            }
    }
	public int GetNrPuppetsInSkinToneQueue()
	{
		if (skinToneQueue == null)
			return 0;
			
		return skinToneQueue.Count; 
	}
	#endregion
	
	#region Play sound methods
	
	/// <summary>
	/// Sizes 1 to 3 select a source. Any other value plays nothing.
	/// </summary>
	public void PlayScaleSound(int size)
	{
		switch (size)
		{
			case 1:
				// Pitch is set on the source and lasts until the next call. It varies between 0.9
				// and 1.1 so that repeated sounds do not play identically.
				sndScaleOne.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
				sndScaleOne.PlayOneShot(sndScaleOne.clip);
				break;
			case 2:
				sndScaleTwo.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
				sndScaleTwo.PlayOneShot(sndScaleTwo.clip);
				break;
			case 3:
				sndScaleThree.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
				sndScaleThree.PlayOneShot(sndScaleThree.clip);
				break;
		}	
	}
	
	public void PlayFlipSound()
	{
		sndFlip.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		sndFlip.PlayOneShot(sndFlip.clip);
	}
	
	public void PlayEventSound(AudioClip clip, float volume)
	{
		// Volume is set on the shared source and stays in effect for later clips played through
		// it.
		sndPuppetEvent.volume = volume;
		sndPuppetEvent.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		sndPuppetEvent.PlayOneShot(clip);
	}
	
	#endregion
	
	
}
