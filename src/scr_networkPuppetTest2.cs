/*
 * The class works in two roles, told apart by haveSetUp. The host's copy gets SetUp, which ties it
 * to its scr_puppet and subscribes to the events of the puppet and its attachment points,
 * forwarding each one by objectID. A copy on a phone never gets SetUp and acts only on the Do and
 * Set calls. Both roles load their PuppetData in Start from puppetID and build the look in
 * TakeLook. Each LateUpdate the host's copy copies its follow transform, while OnSerialize and
 * OnDeserialize carry the world scale on every send and the copy's identity only in the spawn
 * data.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

// The copy of a puppet that the phones see. The host makes one for each puppet (scr_puppetFeverNetwork.CreatePuppet):
// it follows the puppet's mirrored side and tells the phones, through scr_networkPuppetManager, what happens to the
// puppet (animations, skin tone, pick up, drop, attaching). On each side it takes the look of its PuppetData and
// plays what the host sends.
public class scr_networkPuppetTest2 : NetworkTransform
{
	/// <summary>
	/// Raised from SetWorldScale, with the new value, only when the world scale actually changes.
	/// </summary>
	public event Action<Vector3> OnChangedScale;

	/// <summary>
	/// Stays -1 until SetUp or the spawn data sets it; an id with no matching PuppetData leaves the
	/// copy without a look.
	/// </summary>
	private int puppetID = -1;
	private uint objectID;
	private Color skinTone = Color.white;

	private scr_puppet owner;
	private Transform follow;

	private PuppetData puppetData;
	private Animator animator;
	private Transform[] attachmentPoints = new Transform[0];
	private Vector3 worldScale = Vector3.one;

	private bool haveSetUp;
	private bool isSwinging;

	public void SetUp(int id, Transform parent, scr_puppet puppetOwner, bool isCopy)
	{
		puppetID = id;
		follow = parent;
		owner = puppetOwner;
		objectID = scr_puppetFeverNetwork.Instance.GetNewObjectID();
		// Stored so that the spawn data written by OnSerialize carries the owner's tone.
		skinTone = owner.GetSkinTone();
		SetWorldScale(follow.lossyScale);

		owner.AssignNetworkPuppet(this);
		owner.onStartPlayingAnimation += OnOwnerPlayedAnimation;
		owner.onSkinToneChanged += OnOwnerChangedSkinTone;
		owner.onPuppetPickUpEvent += OnOwnerPickedUp;
		owner.onPuppetDroppedEvent += OnOwnerDropped;

		scr_attachmentPoint[] points = owner.GetAttachmentPoints();
		for (int i = 0; i < points.Length; i++)
		{
			points[i].onAttachedPuppet += OnOwnerAttachedPuppet;
			points[i].onDetachedPuppet += OnOwnerDetachedPuppet;
		}

		// Set last. It marks this as the host's copy, so LateUpdate starts following, and
		// DoParenting and DoDeparenting ignore it.
		haveSetUp = true;
	}

	private void Start()
	{
		puppetData = scr_networkPuppetContainer.GetPuppet(puppetID);
		if (puppetData != null)
		{
			TakeLook(puppetData);
		}

		scr_puppetPool.Instance.AddPuppet(this);
	}

	private void LateUpdate()
	{
		if (!haveSetUp)
		{
			return;
		}

		// the puppet is gone from the stage: so is its copy
		if (owner == null)
		{
			// NetworkServer.Destroy takes the copy off the phones as well as the host; OnDestroy
			// then skips the unsubscribing, because owner is already null.
			NetworkServer.Destroy(gameObject);
			return;
		}

		transform.position = follow.position;
		transform.rotation = follow.rotation;
		SetWorldScale(follow.lossyScale);
	}

	private void OnDestroy()
	{
		if (!haveSetUp || owner == null)
		{
			return;
		}

		owner.onStartPlayingAnimation -= OnOwnerPlayedAnimation;
		owner.onSkinToneChanged -= OnOwnerChangedSkinTone;
		owner.onPuppetPickUpEvent -= OnOwnerPickedUp;
		owner.onPuppetDroppedEvent -= OnOwnerDropped;

		scr_attachmentPoint[] points = owner.GetAttachmentPoints();
		for (int i = 0; i < points.Length; i++)
		{
			points[i].onAttachedPuppet -= OnOwnerAttachedPuppet;
			points[i].onDetachedPuppet -= OnOwnerDetachedPuppet;
		}
	}

	// the look of the puppet: its mesh, attachment points, skin tone and start effects
	private void TakeLook(PuppetData data)
	{
		// Only characters and clothing flagged with tempEnableSkinnedMesh get the skinned,
		// Animator-driven mesh. Everything else gets a plain MeshFilter, and since animator then
		// stays null, PlayAnimation does nothing for it.
		bool isNewType = (data.type == PuppetType.CHARACTERS || data.type == PuppetType.CLOTHING) && data.tempEnableSkinnedMesh;
		GameObject mesh;

		if (isNewType)
		{
			mesh = Instantiate(data.skinnedMeshObject, transform);

			SkinnedMeshRenderer skinnedMesh = mesh.GetComponentInChildren<SkinnedMeshRenderer>();
			skinnedMesh.sharedMaterials = data.materials.ToArray();
			// The scr_puppetColors added here is what the skin-tone code below and SetSkinTone
			// find.
			skinnedMesh.gameObject.AddComponent<scr_puppetColors>();

			animator = mesh.GetComponentInChildren<Animator>();
			animator.runtimeAnimatorController = data.animationController;

			scr_puppetEmotions emotions = GetComponent<scr_puppetEmotions>();
			if (emotions != null)
			{
				emotions.SetUp(this, skinnedMesh);
				mesh.AddComponent<scr_puppetEmotionsMsg>().SetUp(emotions);
			}
		}
		else
		{
			mesh = new GameObject("mesh");
			mesh.transform.SetParent(transform, false);

			MeshFilter filter = mesh.AddComponent<MeshFilter>();
			filter.mesh = data.mesh;
			mesh.AddComponent<MeshRenderer>().sharedMaterials = data.materials.ToArray();

			if (data.animationData.frames.Count > 0)
			{
				gameObject.AddComponent<scr_puppetAnimation>().Initialize(data, filter, null);
			}
		}

		mesh.name = "mesh";
		mesh.transform.localPosition = Vector3.zero;
		mesh.transform.localEulerAngles = Vector3.zero;

		// DoParenting looks points up in this list order. For example, a point with rotation 30
		// and scale 0.5 gets local euler angles (0, 0, 30) and a local scale of (0.5, 0.5, 1).
		attachmentPoints = new Transform[data.attachmentPoints.Count];
		for (int i = 0; i < attachmentPoints.Length; i++)
		{
			AttachmentPointData point = data.attachmentPoints[i];
			Transform pointTransform = new GameObject("AP-" + i).transform;
			pointTransform.SetParent(transform, false);
			pointTransform.localPosition = point.position;
			pointTransform.localEulerAngles = new Vector3(0, 0, point.rotation);
			pointTransform.localScale = new Vector3(point.scale, point.scale, 1);
			attachmentPoints[i] = pointTransform;
		}

		if (data.useRandomSkinColor)
		{
			scr_puppetColors[] colors = GetComponentsInChildren<scr_puppetColors>();
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i].Initialize(isNewType);
				colors[i].SetSkinTone(skinTone);
			}
		}

		for (int i = 0; i < data.effectStart.effects.Count; i++)
		{
			if (data.effectStart.effects[i] == null)
			{
				continue;
			}

			scr_baseEffect effect = Instantiate(data.effectStart.effects[i], transform);
			effect.Initialize(this);
			effect.transform.localPosition = data.effectStart.spawnPoint;
		}
	}

	#region Host side: what happens to the puppet goes to the phones
	private void OnOwnerPlayedAnimation(string animation)
	{
		scr_networkPuppetManager.Instance.SendAnimationMessage(objectID, animation);
	}

	private void OnOwnerChangedSkinTone(Color to)
	{
		skinTone = to;
		scr_networkPuppetManager.Instance.SendSkinToneChange(objectID, to);
	}

	private void OnOwnerPickedUp()
	{
		scr_networkPuppetManager.Instance.SendPickedUp(objectID);
	}

	private void OnOwnerDropped()
	{
		scr_networkPuppetManager.Instance.SendDropped(objectID);
	}

	private void OnOwnerAttachedPuppet(scr_attachmentPoint point, scr_puppet child, int index)
	{
		if (child.HaveNetworkPuppet())
		{
			// A child with no network copy has no id the phones could find, so no message goes
			// out.
			scr_networkPuppetManager.Instance.SendParentMessage(objectID, child.GetNetworkPuppet().GetObjectID(), index);
		}
	}

	private void OnOwnerDetachedPuppet(scr_attachmentPoint point, scr_puppet child)
	{
		if (child.HaveNetworkPuppet())
		{
			scr_networkPuppetManager.Instance.SendDeparentingMessage(objectID, child.GetNetworkPuppet().GetObjectID());
		}
	}
	#endregion

	#region What the host sends (the host's own copies follow their puppets and leave this to them)
	public void DoParenting(int attachmentIndex, scr_networkPuppetTest2 child)
	{
		// The host's copies return at once, and on a phone an index past the last attachment point
		// is ignored. Reparenting keeps the world pose, and SetWorldScale then restores the
		// child's stored world size under the new parent's scale.
		if (haveSetUp || attachmentIndex >= attachmentPoints.Length)
		{
			return;
		}

		child.transform.SetParent(attachmentPoints[attachmentIndex], true);
		child.SetWorldScale(child.worldScale);
	}

	public void DoDeparenting(scr_networkPuppetTest2 child)
	{
		if (haveSetUp)
		{
			return;
		}

		child.transform.SetParent(null, true);
		child.SetWorldScale(child.worldScale);
	}

	public void DoPickUp()
	{
		if (puppetData != null && puppetData.effectPickUp.sound != null)
		{
			// Only the sound is played for a pick-up, and only when the PuppetData loaded and has
			// one.
			scr_networkPuppetManager.Instance.PlayEventSound(puppetData.effectPickUp.sound, puppetData.effectPickUp.volume);
		}
	}

	public void DoDrop()
	{
		if (puppetData != null && puppetData.effectDrop.sound != null)
		{
			scr_networkPuppetManager.Instance.PlayEventSound(puppetData.effectDrop.sound, puppetData.effectDrop.volume);
		}
	}

	public void PlayAnimation(string animation, int layer = 0)
	{
		if (animator != null)
		{
			animator.Play(animation, layer);
		}
	}

	public void StartSwingAnimation()
	{
		// A swing requested while one is running is dropped, not queued.
		if (!isSwinging)
		{
			StartCoroutine(DoSwing());
		}
	}

	// the swing of a held item, as scr_effectMeeleImpactVersionTwo swings it on the host
	private IEnumerator DoSwing()
	{
		isSwinging = true;

		// Only the z angle is saved; x and y are set to 0 during the swing and stay 0 after it.
		// The swing holds -45 for 0.15 s and -160 for 0.5 s, then returns to the start angle, and
		// the final 0.4 s wait keeps a new swing out for 1.05 s in all.
		float startRotation = transform.localEulerAngles.z;

		transform.localEulerAngles = new Vector3(0f, 0f, -45f);
		yield return new WaitForSeconds(0.15f);

		transform.localEulerAngles = new Vector3(0f, 0f, -160f);
		yield return new WaitForSeconds(0.5f);

		transform.localEulerAngles = new Vector3(0f, 0f, startRotation);
		yield return new WaitForSeconds(0.4f);

		isSwinging = false;
	}

	public void SetSkinTone(Color to)
	{
		skinTone = to;

		scr_puppetColors[] colors = GetComponentsInChildren<scr_puppetColors>();
		for (int i = 0; i < colors.Length; i++)
		{
			colors[i].SetSkinTone(skinTone);
		}
	}
	#endregion

	public Color GetSkinTone()
	{
		return skinTone;
	}

	public uint GetObjectID()
	{
		return objectID;
	}

	public bool PuppetIsOnServer()
	{
		return isServer;
	}

	// the copy's size in the world (the puppet's mirrored side), whatever it is attached to
	private void SetWorldScale(Vector3 scale)
	{
		// Dividing by the parent's world scale makes the world size come out as requested. For
		// example, a target of (2, 2, 2) under a parent at (0.5, 0.5, 0.5) gives a local scale of
		// (4, 4, 4).
		Vector3 parentScale = transform.parent != null ? transform.parent.lossyScale : Vector3.one;
		transform.localScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);

		if (scale != worldScale)
		{
			worldScale = scale;

			if (OnChangedScale != null)
			{
				OnChangedScale(scale);
			}
		}
	}

	// spawn: who the copy is; every send: where it is (NetworkTransform) and its size
	public override bool OnSerialize(NetworkWriter writer, bool initialState)
	{
		// The order written here must match the reads in OnDeserialize exactly: base data, then
		// scale, then, in the spawn data only, objectID, puppetID and skinTone.
		base.OnSerialize(writer, initialState);
		writer.Write(worldScale);

		if (initialState)
		{
			writer.WritePackedUInt32(objectID);
			writer.Write(puppetID);
			writer.Write(skinTone);
		}

		return true;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		base.OnDeserialize(reader, initialState);
		Vector3 scale = reader.ReadVector3();

		if (initialState)
		{
			objectID = reader.ReadPackedUInt32();
			puppetID = reader.ReadInt32();
			skinTone = reader.ReadColor();
		}

		// The server keeps the scale it sets itself in LateUpdate. Only phones apply the received
		// one, which also raises OnChangedScale when it differs.
		if (!isServer)
		{
			SetWorldScale(scale);
		}
	}
}
