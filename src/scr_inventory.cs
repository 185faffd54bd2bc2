/*
 * Keeps the scene's single puppet inventory. At Start it loads all puppet data from Resources,
 * then it switches the left, right and cycling inventory panels and turns a controller ray on an
 * inventory icon into a new puppet group on stage. Groups spawned from icons and by CreatePuppet,
 * CreateImpact and CreateCopy pass through AddActivePuppet. Except for scenery, that method
 * registers the group with scr_sorting, raises onPuppetAdded and recounts puppets against a
 * 50-puppet limit that darkens or brightens the icons. The destroy and remove methods undo those
 * steps. After a spawn, DoDropCheck first tries to combine the group with an overlapping group at
 * the lowest layer position, and otherwise tries to snap it onto a nearby attachment point.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scene-wide singleton reached through Instance. Other scripts call it to spawn, replace, combine,
/// attach and remove puppet groups, so activePuppets, the sorting registry and activePuppetCount
/// are kept in step by the methods below.
/// </summary>
public class scr_inventory : MonoBehaviour 
{
	/// <summary>
	/// Raised by CreatePuppetFromInventory with the ID of the newly spawned puppet, after its group
	/// has already been made active.
	/// </summary>
	public event Action<int> onPickedUpPuppetFromInventory;
	/// <summary>
	/// Raised by AddActivePuppet for every non-scenery group; scenery groups are added without it.
	/// </summary>
	public event Action<scr_puppetGroup> onPuppetAdded;
	/// <summary>
	/// Raised before the group leaves activePuppets, so handlers can still read it; the destroy
	/// paths then destroy its GameObject.
	/// </summary>
	public event Action<scr_puppetGroup> onPuppetRemoved;
	/// <summary>
	/// Shared by HideInventoryGroups and HideActiveInventory, and fired only when the hidden flag
	/// actually flips from false to true.
	/// </summary>
	public event Action onHideInventory;
	public event Action onShowInventory;
	/// <summary>
	/// Raised only by ChangeInventoryLeft and ChangeInventoryRight, not by either ChangeInventory
	/// overload.
	/// </summary>
	public event Action onChangedPanel;
	public event Action onPickUpDisabled;
	public event Action onPickUpEnabled;

	/// <summary>
	/// Counted in puppets, not groups: a group carrying three attached puppets uses three of the
	/// fifty slots.
	/// </summary>
	private const int MAX_ACTIVE_PUPPETS = 50;
	/// <summary>
	/// Holds the first scr_inventory whose Start runs; a later one logs an error and keeps running
	/// without taking over Instance.
	/// </summary>
	private static scr_inventory instance;
	public static scr_inventory Instance { get { return instance;} }
	
	[Header("Puppets")]
	public bool isMultiplayer = false;
	public scr_puppetGroup masterPuppet;
	public scr_puppet puppetBase;
	public scr_puppet puppetBaseCharacters;
	/// <summary>
	/// Largest XY distance, in world units, between a dragged puppet and an attachment point, used
	/// by CheckForAttachments and InParentRange; z is ignored in both.
	/// </summary>
	public float attachmentRadius = 0.5f;
	/// <summary>
	/// Palette that clothing puppets cycle through; GetNextSkinTone and GetSkinTone index into it
	/// and fall back to element 0.
	/// </summary>
	public Color[] skinTone = new Color[] {};
	/// <summary>
	/// Puppet ID spawned at each group's position during DestroyInSequence; if no loaded data
	/// matches it, CreatePuppet returns null and nothing appears.
	/// </summary>
	public int clearAllPuppetFxID = -1;
	
	[Header("Panels")]
	public List<scr_inventoryGroup> inventoryGroups;
	public List<scr_inventoryGroup> inventoryGroupsLeft;
	public List<scr_inventoryGroup> inventoryGroupsRight;
	/// <summary>
	/// Icons from these panels are always included when ChangeInventoryPuppets rebuilds the
	/// clickable icon list, whichever left and right groups are active.
	/// </summary>
	public scr_panelGroup[] alwaysActivePanels;
	/// <summary>
	/// Filled three IDs at a time by SetUpQuickInventory and darkened or brightened with the puppet
	/// limit; RemoveQuickInventory disables them and empties the array.
	/// </summary>
	public scr_quickInventoryPanel[] quickInventories;
	
	/// <summary>
	/// All loaded PuppetData. Every ID lookup in this class is a linear search over this list that
	/// takes the first match.
	/// </summary>
	private List<PuppetData> puppets;
	/// <summary>
	/// Icons a controller ray can pick from. Only entries whose IsActive is true are tested, and a
	/// hit on one makes GetPuppetAimedAt return null.
	/// </summary>
	private List<scr_panelItemIcon> inventoryPuppets;
	/// <summary>
	/// Groups on stage, including scenery groups, which AddActivePuppet stores but does not sort or
	/// count.
	/// </summary>
	private List<scr_puppetGroup> activePuppets;
	private scr_combinationHandler combineHandler;
	private PuppetTags puppetTags;
	/// <summary>
	/// Index into inventoryGroups; it starts at 0, and Start does not activate any group in that
	/// list.
	/// </summary>
	private int currentActiveInventory;
	/// <summary>
	/// Index of the active left group; it starts at 0, which matches Start activating element 0 on
	/// each side.
	/// </summary>
	private int currentActiveLeftInventory;
	private int currentActiveRightInventory;
	/// <summary>
	/// Shared by both hide/show pairs; while it is true, every panel switch method returns without
	/// doing anything.
	/// </summary>
	private bool activeInventoryHidden = false;
	/// <summary>
	/// Sum of GetPuppetCount over activePuppets, refreshed only by RecalculateActivePuppetCount.
	/// </summary>
	private int activePuppetCount;
	/// <summary>
	/// Only stored here and read back through IsInventoryActive; nothing in this class checks it
	/// before spawning.
	/// </summary>
	private bool inventoryIsActive = true;
	
	/// <summary>
	/// Holds one entry per clothing puppet ID with that puppet's current position in skinTone.
	/// </summary>
	private PuppetSkinTone[] skinToneIndex = new PuppetSkinTone[]{};
	
	/// <summary>
	/// Registers the singleton first and then loads data. The panel setup at the end activates
	/// element 0 on each side and deactivates the rest, which matches the zero defaults of the
	/// current indices.
	/// </summary>
	void Start()
	{
		if(instance != null)
		{
			Debug.LogError("Scene contains more than one inventory. Should only have one");
		}
		else
		{
			instance = this;
		}

		combineHandler = GetComponent<scr_combinationHandler>();
		puppets = new List<PuppetData>();
		inventoryPuppets = new List<scr_panelItemIcon>();
		activePuppets = new List<scr_puppetGroup>();

		// If the PuppetTags asset is missing, puppetTags stays null and GetTagIndexFromName then
		// answers -1.
		puppetTags = (PuppetTags)Resources.Load("PuppetTags");

		// Loads every PuppetData asset under a Resources/Puppets folder; AddPuppetsToInventory can
		// add more later.
		PuppetData[] puppetData = Resources.LoadAll<PuppetData>("Puppets");
		puppets.AddRange(puppetData);
	
		//Create skin tone items
		var cList = new List<PuppetSkinTone>();
		for(int i = 0; i < puppets.Count; i++)
		{
			if(puppets[i].type == PuppetType.CLOTHING)
			{
				// Each clothing puppet starts at a random palette entry. Random.Range with ints
				// excludes the maximum, so with four tones the start is 0 to 3.
				cList.Add(new PuppetSkinTone{id = puppets[i].GetID(), index = UnityEngine.Random.Range(0, skinTone.Length)});
			}
		}
		
		skinToneIndex = cList.ToArray();
		
		//Initialize panels
		for(int i = 0; i < inventoryGroupsLeft.Count; i++)
		{
			if(i == 0){inventoryGroupsLeft[i].Activate();}
			else
			{
				inventoryGroupsLeft[i].Deactivate();
			}
		}
		
		for(int i = 0; i < inventoryGroupsRight.Count; i++)
		{
			if(i == 0){inventoryGroupsRight[i].Activate();}
			else
			{
				inventoryGroupsRight[i].Deactivate();
			}
		}
	}
	
	/// <summary>
	/// Disables each quick panel's GameObject, then replaces the array with an empty one, so later
	/// darken, brighten, setup and rebuild loops skip quick panels. Their icons stay in
	/// inventoryPuppets until ChangeInventoryPuppets rebuilds the list.
	/// </summary>
	public void RemoveQuickInventory()
	{
		for(int i = 0; i < quickInventories.Length; i++)
		{
			quickInventories[i].gameObject.SetActive(false);
		}
		
		quickInventories = new scr_quickInventoryPanel[]{};
	}

	/// <summary>
	/// Called by AddActivePuppet once the limit is reached; it covers the left, right and quick
	/// panels but not inventoryGroups or alwaysActivePanels.
	/// </summary>
	private void DarkenInventoryIcons()
	{
		for(int i = 0; i < inventoryGroupsLeft.Count; i++)
		{
			inventoryGroupsLeft[i].DarkenIcons();
		}
		
		for(int i = 0; i < inventoryGroupsRight.Count; i++)
		{
			inventoryGroupsRight[i].DarkenIcons();
		}
		
		for(int i = 0; i < quickInventories.Length; i++)
		{
			quickInventories[i].DarkenIcons();
		}
	}
	
	/// <summary>
	/// Called only when the count drops from at or over the limit to below it, so icons are not
	/// brightened again on every removal.
	/// </summary>
	private void BrightenInventoryIcons()
	{
		for(int i = 0; i < inventoryGroupsLeft.Count; i++)
		{
			inventoryGroupsLeft[i].BrightenIcons();
		}
		
		for(int i = 0; i < inventoryGroupsRight.Count; i++)
		{
			inventoryGroupsRight[i].BrightenIcons();
		}
		
		for(int i = 0; i < quickInventories.Length; i++)
		{
			quickInventories[i].BrightenIcons();
		}
	}

	/// <summary>
	/// Hides the panels by deactivating the parent object of the first left and first right group,
	/// which also hides whatever else sits under those parents; the current indices are kept.
	/// </summary>
	public void HideInventoryGroups()
	{
		if(activeInventoryHidden)
		{
			return;
		}
		
		activeInventoryHidden = true;
		inventoryGroupsLeft[0].transform.parent.gameObject.SetActive(false);
		inventoryGroupsRight[0].transform.parent.gameObject.SetActive(false);
		
		if(onHideInventory != null)
		{
			onHideInventory();
		}
	}
	
	/// <summary>
	/// Both indices are applied only after the hidden flag is cleared, because ChangeInventoryLeft
	/// and ChangeInventoryRight return early while it is set. If an index equals the current one,
	/// no switch and no onChangedPanel happen for that side.
	/// </summary>
	public void ShowInventoryGroups(int leftIndex, int rightIndex)
	{
		if(!activeInventoryHidden)
		{
			return;
		}
		
		activeInventoryHidden = false;
		inventoryGroupsLeft[0].transform.parent.gameObject.SetActive(true);
		inventoryGroupsRight[0].transform.parent.gameObject.SetActive(true);
		ChangeInventoryLeft(leftIndex);
		ChangeInventoryRight(rightIndex);
		
		if(onShowInventory != null)
		{
			onShowInventory();
		}
	}

	/// <summary>
	/// Unlike HideInventoryGroups, this leaves the parents active and asks only the current left
	/// and right groups to hide.
	/// </summary>
	public void HideActiveInventory()
	{
		if(activeInventoryHidden)
		{
			return;
		}
		
		var groupLeft = inventoryGroupsLeft[currentActiveLeftInventory];
		groupLeft.HideGroup();
		
		var groupRight = inventoryGroupsRight[currentActiveRightInventory];
		groupRight.HideGroup();
		
		activeInventoryHidden = true;
		
		if(onHideInventory != null)
		{
			onHideInventory();
		}
	}
	
	/// <summary>
	/// Reverses HideActiveInventory on the groups at the current indices; if the hide came from
	/// HideInventoryGroups, the parents stay inactive.
	/// </summary>
	public void ShowActiveInventory()
	{
		if(!activeInventoryHidden)
		{
			return;
		}
		
		var groupLeft = inventoryGroupsLeft[currentActiveLeftInventory];
		groupLeft.ShowGroup();
		
		var groupRight = inventoryGroupsRight[currentActiveRightInventory];
		groupRight.ShowGroup();
		
		activeInventoryHidden = false;
		
		if(onShowInventory != null)
		{
			onShowInventory();
		}
	}
	
	/// <summary>
	/// Drops the old quick icons from inventoryPuppets, fills the panels with consecutive triples
	/// of IDs, blanks any panels left over, then registers the new icons. Example: seven IDs and
	/// two panels give panel 0 IDs 0–2 and panel 1 IDs 3–5; the loop then breaks and the seventh ID
	/// is not shown.
	/// </summary>
	public void SetUpQuickInventory(int[] puppetIDs)
	{
		if(quickInventories == null || quickInventories.Length == 0)
		{
			return;
		}

		for(int i = 0; i < quickInventories.Length; i++)
		{
			var items = quickInventories[i].GetPuppetIcons();
			
			for(int j = 0; j < items.Length; j++)
			{
				inventoryPuppets.Remove(items[j]);
			}
		}
		
		int crntInventory = 0;
		// Besides the for-increment, i is advanced twice inside the body, so each pass consumes up
		// to three IDs; with four IDs the second panel gets ID 3 and two nulls.
		for(int i = 0; i < puppetIDs.Length; i++)
		{
			PuppetData data0 = null;
			PuppetData data1 = null;
			PuppetData data2 = null;
			
			// GetPuppetFromID yields null for an unknown ID, so that slot is filled with null just
			// like a missing one.
			data0 = GetPuppetFromID(puppetIDs[i]);
			
			i++;
			
			if(i < puppetIDs.Length)
			{
				data1 = GetPuppetFromID(puppetIDs[i]);
			}
			
			i++;
			
			if(i < puppetIDs.Length)
			{
				data2 = GetPuppetFromID(puppetIDs[i]);
			}
			
			quickInventories[crntInventory].Initialize(data0, data1, data2);
			
			crntInventory++;
			if(crntInventory >= quickInventories.Length){break;}
		}
		
		// Panels after the last filled one get three nulls, so a shorter list clears anything left
		// from a previous call.
		for(int i = crntInventory; i < quickInventories.Length; i++)
		{
			quickInventories[i].Initialize(null, null, null);
		}

		for(int i = 0; i < quickInventories.Length; i++)
		{
			var items = quickInventories[i].GetPuppetIcons();
			
			for(int j = 0; j < items.Length; j++)
			{
				inventoryPuppets.Add(items[j]);
			}
		}
	}

	/// <summary>
	/// Activates exactly the group at index and deactivates the rest; an index outside the list
	/// still becomes current and leaves no left group active.
	/// </summary>
	public void ChangeInventoryLeft(int index)
	{
		if(currentActiveLeftInventory == index)
		{
			return;
		}
		
		if(activeInventoryHidden)
		{
			return;
		}
		
		currentActiveLeftInventory = index;
		
		for(int i = 0; i < inventoryGroupsLeft.Count; i++)
		{
			if(i == index)
			{
				inventoryGroupsLeft[i].Activate();
			}
			else
			{
				inventoryGroupsLeft[i].Deactivate();
			}
		}
		
		if(onChangedPanel != null)
		{
			onChangedPanel();
		}
	}
	
	public void ChangeInventoryRight(int index)
	{
		if(currentActiveRightInventory == index)
		{
			return;
		}
		
		if(activeInventoryHidden)
		{
			return;
		}
		
		currentActiveRightInventory = index;
		
		for(int i = 0; i < inventoryGroupsRight.Count; i++)
		{
			if(i == index)
			{
				inventoryGroupsRight[i].Activate();
			}
			else
			{
				inventoryGroupsRight[i].Deactivate();
			}
		}
		
		if(onChangedPanel != null)
		{
			onChangedPanel();
		}
	}

	/// <summary>
	/// Switches inventoryGroups straight to index without raising onChangedPanel; the current index
	/// is updated only after the loop.
	/// </summary>
	public void ChangeInventory(int index)
	{
		if(currentActiveInventory == index || activeInventoryHidden)
		{
			return;
		}
		
		for(int i = 0; i < inventoryGroups.Count; i++)
		{
			if(i == index)
			{
				inventoryGroups[i].Activate();
			}
			else
			{
				inventoryGroups[i].Deactivate();
			}
		}
		
		currentActiveInventory = index;
	}
	
	/// <summary>
	/// Steps to the next group in inventoryGroups and wraps around: with three groups, index 2 goes
	/// to 0.
	/// </summary>
	public void ChangeInventory()
	{
		if(activeInventoryHidden)
		{
			return;
		}
		
		currentActiveInventory++;
		if(currentActiveInventory >= inventoryGroups.Count)
		{
			currentActiveInventory = 0;
		}
		
		for(int i = 0; i < inventoryGroups.Count; i++)
		{
			if(i == currentActiveInventory)
			{
				inventoryGroups[i].Activate();
			}
			else
			{
				inventoryGroups[i].Deactivate();
			}
		}
	}
	
	/// <summary>
	/// Skips data already in the list, so the same asset is never listed twice.
	/// </summary>
	public void AddPuppetsToInventory(PuppetData toAdd)
	{
		if(puppets.Contains(toAdd))
		{
			return;
		}
		
		puppets.Add(toAdd);
	}
	
	/// <summary>
	/// The icon overloads do not check for duplicates; ChangeInventoryPuppets clears the list
	/// whenever the panels are rebuilt.
	/// </summary>
	public void AddPuppetsToInventory(scr_panelItemIcon toAdd)
	{
		inventoryPuppets.Add(toAdd);
	}
	
	public void AddPuppetsToInventory(List<scr_panelItemIcon> toAdd)
	{
		for(int i = 0; i < toAdd.Count; i++)
		{
			inventoryPuppets.Add(toAdd[i]);
		}
	}
	
	/// <summary>
	/// Rebuilds inventoryPuppets from scratch from the current left and right groups, every
	/// always-active panel and every quick panel. The switch methods do not update this list
	/// themselves.
	/// </summary>
	public void ChangeInventoryPuppets()
	{
		inventoryPuppets.Clear();
		
		var invLeftPuppets = inventoryGroupsLeft[currentActiveLeftInventory].GetPuppetIcons();
		var invRightPuppets = inventoryGroupsRight[currentActiveRightInventory].GetPuppetIcons();
		
		inventoryPuppets.AddRange(invLeftPuppets);
		inventoryPuppets.AddRange(invRightPuppets);
		
		for(int i = 0; i < alwaysActivePanels.Length; i++)
		{
			var items = alwaysActivePanels[i].GetPuppetIcons();
			inventoryPuppets.AddRange(items);
		}
		
		for(int i = 0; i < quickInventories.Length; i++)
		{
			var items = quickInventories[i].GetPuppetIcons();
			inventoryPuppets.AddRange(items);
		}
	}
	
	/// <summary>
	/// Finds a pickable group under the ray. Any hit on an active inventory icon returns null at
	/// once. Otherwise the hit whose group has the lowest GetPositionInLayer wins: of hits on
	/// groups at positions 3 and 1, the second is kept. That hit's collider is then matched against
	/// each group's pickable puppets, and the group is returned unless it is being interacted with.
	/// </summary>
	public scr_puppetGroup GetPuppetAimedAt(Ray ray, float maxDistance)
	{
		// The Puppet Plane layer is inverted into a mask of every other layer, so the ray passes
		// through that plane.
		int layer = LayerMask.GetMask("Puppet Plane");
		layer = ~layer;
		
		RaycastHit[] hits = Physics.RaycastAll(ray, maxDistance, layer);
		
		if(hits.Length == 0)
		{
			return null;
		}
		
		// Starts at the first hit; if no hit belongs to a group, this hit is the one compared
		// below.
		RaycastHit highestHit = hits[0];
		var sortIndex = int.MaxValue;
		for(int i = 0; i < hits.Length; i++)
		{
			for(int j = 0; j < inventoryPuppets.Count; j++)
			{
				if(!inventoryPuppets[j].IsActive())
				{
					continue;
				}

				if(hits[i].collider == inventoryPuppets[j].GetCollider())
				{
					return null;
				}
			}
			
			for(int j = 0; j < activePuppets.Count; j++)
			{
				if(activePuppets[j].ContainsCollider(hits[i].collider))
				{
					int puppetGroupSortIndex = scr_sorting.Instance.GetPositionInLayer(activePuppets[j]);
					
					if(puppetGroupSortIndex < sortIndex)
					{
						highestHit = hits[i];
						sortIndex = puppetGroupSortIndex;
					}
				}
			}
		}
		
		for(int i = 0; i < activePuppets.Count; i++)
		{
			// Inside this loop, the local array of a group's puppets hides the puppets field.
			var puppets = activePuppets[i].GetPuppetsInGroup();
			
			for(int j = 0; j < puppets.Length; j++)
			{
				if(!puppets[j].GetPuppetData().canBePickedUp)
				{
					continue;
				}
				
				var col = puppets[j].GetCollider();
				
				if(highestHit.collider == col)
				{
					if(!activePuppets[i].IsInteractedWith())
					{
						return activePuppets[i];
					}
					
					// Leaves only the inner loop, so a group being interacted with is skipped and
					// the search goes on with the next group.
					break;
				}
			}
		}
		
		return null;
	}
	
	// What the controller's ray grabs: a puppet taken from an inventory icon, else the puppet on stage that is aimed at.
	public scr_puppetGroup GetRaycastPuppet(Ray ray, float maxDistance, out scr_puppet puppet, out Vector2 offset, out float distance)
	{
		puppet = null;
		offset = Vector2.zero;
		distance = 0f;
		RaycastHit hit;
		// Physics.Raycast keeps only the nearest hit, so an icon is taken only when nothing else
		// on a tested layer lies in front of it.
		if(!Physics.Raycast(ray, out hit, maxDistance, ~LayerMask.GetMask("Puppet Plane")))
		{
			return null;
		}
		distance = hit.distance;
		for(int i = 0; i < inventoryPuppets.Count; i++)
		{
			if(inventoryPuppets[i].IsActive() && hit.collider == inventoryPuppets[i].GetCollider())
			{
				// On an icon hit the new group is returned with puppet null and offset zero; only
				// distance is filled in.
				return CreatePuppetFromInventory(i, inventoryPuppets[i].GetPuppetID());
			}
		}
		scr_puppetGroup group = GetPuppetAimedAt(ray, maxDistance);
		if(group != null)
		{
			puppet = group.GetBasePuppet();
			// Group origin minus hit point, converted to a Vector2, which drops z.
			offset = group.transform.position - hit.point;
		}
		return group;
	}
	
	/// <summary>
	/// Raises onPuppetRemoved, unregisters the group from scr_sorting and activePuppets, destroys
	/// its GameObject and recounts. The limit is sampled before the recount so icons brighten only
	/// on the crossing: removing a group of 3 at 52 puppets gives 49 and brightens, while going
	/// from 55 to 52 does not.
	/// </summary>
	public void DestroyPuppet(scr_puppetGroup puppet)
	{
		// With no active groups the call does nothing, even for a non-null argument.
		if(activePuppets == null || activePuppets.Count == 0)
		{
			return;
		}
		
		if(onPuppetRemoved != null)
		{
			onPuppetRemoved(puppet);
		}
		
		bool prevLimit = ReachedPuppetLimit();
		scr_sorting.Instance.RemoveObject(puppet);
		activePuppets.Remove(puppet);
		UnityEngine.Object.Destroy(puppet.gameObject);
		RecalculateActivePuppetCount();
		
		if(prevLimit && !ReachedPuppetLimit())
		{
			BrightenInventoryIcons();
		}
	}

	/// <summary>
	/// Finds the group whose GetPuppet is this puppet and removes it in the same way; at most one
	/// group is removed, and an unmatched puppet changes nothing.
	/// </summary>
	public void DestroyPuppet(scr_puppet puppet)
	{
		if(activePuppets == null || activePuppets.Count == 0)
		{
			return;
		}
		
		for(int i = 0; i < activePuppets.Count; i++)
		{
			var basePuppet = activePuppets[i].GetPuppet();
			if(basePuppet == puppet)
			{
				if(onPuppetRemoved != null)
				{
					onPuppetRemoved(activePuppets[i]);
				}
				
				bool prevLimit = ReachedPuppetLimit();
				UnityEngine.Object.Destroy(activePuppets[i].gameObject);
				activePuppets.RemoveAt(i);
				RecalculateActivePuppetCount();
				
				if(prevLimit && !ReachedPuppetLimit())
				{
					BrightenInventoryIcons();
				}
				
				return;
			}
		}
	}
	
	/// <summary>
	/// With FX, the work moves to the DestroyInSequence coroutine and this method returns at once;
	/// without FX, every group goes in one frame.
	/// </summary>
	public void ClearAllPuppets(bool spawnClearFX = true)
	{
		if(activePuppets == null || activePuppets.Count == 0)
		{
			return;
		}
		
		if(spawnClearFX)
		{
			StartCoroutine(DestroyInSequence());
			
			return;
		}
		
		bool prevLimit = ReachedPuppetLimit();
		
		// Walks backwards, but nothing is removed inside the loop; the list is cleared afterwards
		// in one step.
		for(int i = activePuppets.Count -1; i >=0; i--)
		{
			if(onPuppetRemoved != null)
			{
				onPuppetRemoved(activePuppets[i]);
			}
			
			UnityEngine.Object.Destroy(activePuppets[i].gameObject);
		}
		
		activePuppets.Clear();
		
		RecalculateActivePuppetCount();
		
		if(prevLimit && !ReachedPuppetLimit())
		{
			BrightenInventoryIcons();
		}
	}
	
	/// <summary>
	/// Copies and empties activePuppets before the first yield, so groups added while the sequence
	/// runs are left alone. The copied groups are destroyed one every 0.05 seconds, so ten groups
	/// take about half a second.
	/// </summary>
	IEnumerator DestroyInSequence()
	{
		bool prevLimit = ReachedPuppetLimit();
		var toDestroy = new List<scr_puppetGroup>();
		
		for(int i = 0; i < activePuppets.Count; i++)
		{
			toDestroy.Add(activePuppets[i]);
		}
		
		activePuppets.Clear();
		
		var wait = new WaitForSeconds(0.05f);
		
		foreach(var puppet in toDestroy)
		{
			if(onPuppetRemoved != null)
			{
				onPuppetRemoved(puppet);
			}
			
			var pTransform = puppet.GetTransform();
			// The effect is spawned through CreatePuppet with scale index 1 and a drop check, so
			// it joins activePuppets like any other spawn.
			CreatePuppet(clearAllPuppetFxID, pTransform.position, pTransform.eulerAngles, 1, true);
			
			UnityEngine.Object.Destroy(puppet.gameObject);
		
			yield return wait;
		}
		
		// prevLimit was sampled before the list was emptied, and this recount also includes any
		// effect puppets spawned above.
		RecalculateActivePuppetCount();
		
		if(prevLimit && !ReachedPuppetLimit())
		{
			BrightenInventoryIcons();
		}
	}
	
	/// <summary>
	/// Spawns a fresh group at the icon at index. Only the icon's transform comes from index; the
	/// data is looked up by ID.
	/// </summary>
	private scr_puppetGroup CreatePuppetFromInventory(int index, int puppetID)
	{
		Transform t = inventoryPuppets[index].transform;
		Vector3 offset = Vector3.zero;
		PuppetData data = null;
		
		for(int i = 0; i < puppets.Count; i++)
		{
			if(puppets[i].GetID() == puppetID)
			{
				data = puppets[i];
				break;
			}
		}
		
		if(data == null)
		{
			return null;
		}
		
		if(data.mesh != null)
		{
			// Subtracting the mesh bounds centre puts the mesh centre on the icon: an icon at (2,
			// 3, 0) with centre (0, 0.5, 0) spawns at (2, 2.5, 0). Without a mesh the offset stays
			// zero.
			offset = data.mesh.bounds.center;
		}
	
		scr_puppet puppet = null;
		// Characters and clothing flagged with tempEnableSkinnedMesh use puppetBaseCharacters, and
		// every other puppet uses puppetBase; CreatePuppet and CreateImpact repeat this rule.
		if(data.type == PuppetType.CHARACTERS || data.type == PuppetType.CLOTHING)
		{
			if(data.tempEnableSkinnedMesh)
			{
				puppet = GameObject.Instantiate(puppetBaseCharacters, t.position - offset, t.rotation);
			}
			else
			{
				puppet = GameObject.Instantiate(puppetBase, t.position - offset, t.rotation);
			}
		}
		else
		{
			puppet = GameObject.Instantiate(puppetBase, t.position - offset, t.rotation);
		}
		
		// The group copies the icon's rotation, and no drop check runs here, unlike CreatePuppet.
		scr_puppetGroup puppetGroup = GameObject.Instantiate(masterPuppet, t.position - offset, t.rotation);
		
		puppet.Initialize(data, false);
		
		puppetGroup.Initialize(puppet, true);
		
		AddActivePuppet(puppetGroup);
		
		
		if(onPickedUpPuppetFromInventory != null)
		{
			onPickedUpPuppetFromInventory(puppet.GetID());
		}
		
		return puppetGroup;
	}
	
	/// <summary>
	/// Returns null when no loaded data has puppetID, without instantiating anything.
	/// </summary>
	public scr_puppetGroup CreatePuppet(int puppetID, Vector3 position, Vector3 euler, int scaleIndex, bool doDropCheck = true)
	{
		PuppetData data = null;
		
		for(int i = 0; i < puppets.Count; i++)
		{
			if(puppets[i].GetID() == puppetID)
			{
				data = puppets[i];
				break;
			}
		}
		
		if(data == null)
		{
			return null;
		}

		Quaternion euRot = Quaternion.Euler(euler);

		// The puppet is instantiated unrotated and gets euRot only after Initialize, while the
		// group is created with euRot directly.
		scr_puppet puppet = null;
		if(data.type == PuppetType.CHARACTERS || data.type == PuppetType.CLOTHING)
		{
			if(data.tempEnableSkinnedMesh)
			{
				puppet = GameObject.Instantiate(puppetBaseCharacters, position, Quaternion.identity);
			}
			else
			{
				puppet = GameObject.Instantiate(puppetBase, position, Quaternion.identity);
			}
		}
		else
		{
			puppet = GameObject.Instantiate(puppetBase, position, Quaternion.identity);
		}
		
		scr_puppetGroup puppetGroup = GameObject.Instantiate(masterPuppet, position, euRot);
		
		puppet.Initialize(data, false);
		puppet.transform.rotation = euRot;
		puppetGroup.Initialize(puppet, true);
		puppetGroup.SetScaleAndFlip(scaleIndex, false);
		
		AddActivePuppet(puppetGroup);
		
		if(doDropCheck)
		{
			// The drop ray starts one unit toward +z from the spawn point and points along -z: a
			// spawn at (1, 2, 0) casts from (1, 2, 1).
			Vector3 pos = position;
			pos.z += 1.0f;
			
			DoDropCheck(puppetGroup, new Ray(pos, -Vector3.forward));
		}

		return puppetGroup;
	}
	
	/// <summary>
	/// Spawns like CreatePuppet, except that the puppet gets its rotation at instantiation, its
	/// impact owner is set before Initialize, and the drop check always runs.
	/// </summary>
	public scr_puppetGroup CreateImpact(int puppetID, Vector3 position, Vector3 euler, int scaleIndex, scr_puppet impactOwner)
	{
		PuppetData data = null;
		
		for(int i = 0; i < puppets.Count; i++)
		{
			if(puppets[i].GetID() == puppetID)
			{
				data = puppets[i];
				break;
			}
		}
		
		if(data == null)
		{
			return null;
		}
		
		Quaternion euRot = Quaternion.Euler(euler);

		scr_puppet puppet = null;
		if(data.type == PuppetType.CHARACTERS || data.type == PuppetType.CLOTHING)
		{
			if(data.tempEnableSkinnedMesh)
			{
				puppet = GameObject.Instantiate(puppetBaseCharacters, position, euRot);
			}
			else
			{
				puppet = GameObject.Instantiate(puppetBase, position, euRot);
			}
		}
		else
		{
			puppet = GameObject.Instantiate(puppetBase, position, euRot);
		}
		
		puppet.SetImpactOwner(impactOwner);
		
		scr_puppetGroup puppetGroup = GameObject.Instantiate(masterPuppet, position, euRot);
		
		puppet.Initialize(data, false);
		
		puppetGroup.Initialize(puppet, true);
		puppetGroup.SetScaleAndFlip(scaleIndex, false);
		
		AddActivePuppet(puppetGroup);
		
		Vector3 pos = position;
		pos.z += 1.0f;
		
		DoDropCheck(puppetGroup, new Ray(pos, -Vector3.forward));

		return puppetGroup; 
	}
	
	/// <summary>
	/// Swaps targetPuppet for a new puppet of newID, keeping position, rotation, scale index, flip,
	/// clothing skin tone and the group's sort index. A puppet with a parent is replaced in place
	/// on the same attachment point; otherwise the whole group is destroyed and rebuilt. Puppets
	/// that were attached to the target are then moved onto free matching points of the new base,
	/// and any that find none are destroyed.
	/// </summary>
	public scr_puppetGroup ReplacePuppet(int newID, scr_puppet targetPuppet)
	{
		scr_puppetGroup puppetGroup = targetPuppet.GetGroup();
		
		//Since we are doing the 
		//check we will need to store the data to reaapply the later

		//First check parent
		bool isParent = targetPuppet.GetParent() != null;
		// isParent is true when the target has a parent; haveSubs records whether other puppets
		// hang off the target.
		bool haveSubs = puppetGroup.HaveConnectedPuppets(targetPuppet);

		Vector3 pos = targetPuppet.GetTransform().position;
		Vector3 rot = targetPuppet.GetTransform().eulerAngles;
		int stampScaleIndex = targetPuppet.GetScaleIndex();
		Color skinTone = targetPuppet.GetSkinTone();
		bool changedSkinTone = targetPuppet.GetPuppetType() == PuppetType.CLOTHING;

		// A negative world x scale marks a flipped puppet.
		bool flipped = targetPuppet.GetTransform().lossyScale.x < 0;

		// Read before anything is destroyed, because DestroyPuppet and CreatePuppet change the
		// sorting registry.
		int sortIndex = scr_sorting.Instance.GetSortIndexOfObject(puppetGroup);
		scr_puppetGroup replacedPuppetGroup = null;
		scr_puppet[] attachedPuppets = null;

		// Stays 0 if the target's attachment point is not found on its parent.
		int attachedAt = 0;

		if(isParent)
		{
			//Store search value and then search for it
			scr_puppet targetParent = targetPuppet.GetParent();
			scr_attachmentPoint[] attachmentPoints = targetParent.GetAttachmentPoints();
			for(int i = 0; i < attachmentPoints.Length; i++)
			{
				if(attachmentPoints[i] == targetPuppet.GetParentedAttachmentPoint())
				{
					attachedAt = i;
					break;
				}
			}

			//Remove the puppet
			attachedPuppets = puppetGroup.DeparentPuppet(targetPuppet);

			//Destroy the specific puppet
			GameObject.Destroy(targetPuppet.gameObject);

			//Create new Puppet
			replacedPuppetGroup = CreatePuppet(newID, pos, rot, 1, false);
			// The new puppet was created without a drop check, so it cannot combine or snap
			// elsewhere before it goes onto the saved slot.
			replacedPuppetGroup.SetScaleAndFlip(stampScaleIndex, flipped);

			//Reparent the parent
			activePuppets.Remove(replacedPuppetGroup);
			// The new group is taken out of activePuppets and attached to the old slot, so it
			// becomes part of the parent's group.
			attachmentPoints[attachedAt].AttachPuppet(replacedPuppetGroup);
		}
		else if(haveSubs)
		{
			//Deattach all of them
			attachedPuppets = puppetGroup.DeparentPuppet(targetPuppet);
			for(int i = 0; i < attachedPuppets.Length; i++)
			{
				// Each detached child is unparented, so it is not destroyed along with the old
				// group's GameObject below.
				attachedPuppets[i].transform.parent = null;
			}
		}

		if(!isParent)
		{
			// Without a parent, the old group goes entirely and a new one is spawned with a drop
			// check, so it may combine or attach on arrival.
			DestroyPuppet(puppetGroup);
			replacedPuppetGroup = CreatePuppet(newID, pos, rot, 1, true);
			replacedPuppetGroup.SetScaleAndFlip(stampScaleIndex, flipped);
		}

		// Only a target of type CLOTHING passes its skin tone on.
		if(changedSkinTone)
		{
			replacedPuppetGroup.ChangeSkinTone(skinTone);
		}

		//Attach back the sub puppet
		if(attachedPuppets != null)
		{
			//clone is the most important, try to attach it
			var attachmentPoints = replacedPuppetGroup.GetBasePuppet().GetAttachmentPoints();
			// Each child takes the first free point that accepts its attachment type. For hand
			// items, a left-hand child skips points with negative local x and a right-hand child
			// skips points with positive x; with points at x = -0.3 and 0.3, a left-hand child
			// ends on the 0.3 point.
			for(int i = 0; i < attachedPuppets.Length; i++)
			{
				bool found = false;
				for(int j = 0; j < attachmentPoints.Length; j++)
				{
					if(attachmentPoints[j].HaveAttachment())
					{
						continue;
					}

					if(attachmentPoints[j].CanBeAttached(attachedPuppets[i].GetAttachesTo()))
					{
						//Check for lhand and rhand
						if(attachedPuppets[i].GetAttachesTo() == AttachmentType.HAND)
						{
							if(attachedPuppets[i].IsAttachedToLeftHand())
							{
								if(attachmentPoints[j].transform.localPosition.x < 0)
								{
									continue;
								}
							}

							if(!attachedPuppets[i].IsAttachedToLeftHand())
							{
								if(attachmentPoints[j].transform.localPosition.x > 0)
								{
									continue;
								}
							}
						}

						found = true;
						// Applies the angle from GetSavedParentEulerAngle as local rotation before
						// attaching.
						attachedPuppets[i].GetTransform().localEulerAngles = attachedPuppets[i].GetSavedParentEulerAngle();
						attachmentPoints[j].AttachPuppet(attachedPuppets[i]);
						break;
					}
				}
				
				//At this point, there is no attachment point for this puppet so we
				//wipe out
				if(!found)
				{
					GameObject.Destroy(attachedPuppets[i].gameObject);
				}
			}
		}

		// Puts the replacement back at the sort index read at the start.
		scr_sorting.Instance.MoveToIndex(replacedPuppetGroup, sortIndex);
		return replacedPuppetGroup;
	}
	
	/// <summary>
	/// Returns the first match by ID, or null.
	/// </summary>
	public PuppetData GetPuppetFromID(int id)
	{
		return puppets.FirstOrDefault(t => t.GetID() == id);
	}

	/// <summary>
	/// Only a single-puppet group can combine. Every other group not being interacted with offers
	/// at most its first puppet whose collider the ray hits. Of these, the one whose group has the
	/// lowest layer position goes to combineHandler, which decides on and carries out the
	/// combination.
	/// </summary>
	public bool CheckForCombine(scr_puppetGroup group, Ray ray)
	{
		if(group.GetPuppetCount() > 1)
		{
			return false;
		}
		
		if(combineHandler == null)
		{
			return false;
		}
		
		List<scr_puppet> possiblePuppets = new List<scr_puppet>();
		for(int i = 0; i < activePuppets.Count; i++)
		{
			//Set to this object, skip
			if(activePuppets[i] == group)
			{
				continue;
			}
			
			//Interacted - skip
			if(activePuppets[i].IsInteractedWith())
			{
				continue;
			}
			
			var puppets = activePuppets[i].GetPuppetsInGroup();
			for(int j = 0; j < puppets.Length; j++)
			{
				if(HaveCombinationOverlap(group, puppets[j], ray))
				{
					possiblePuppets.Add(puppets[j]);
					break;
				}
			}
		}
		
		if(possiblePuppets.Count == 0)
		{
			return false;
		}
		
		//Fetch the highest puppet
		int closestIndex = 0;
		// Any candidate below 99999 replaces this starting value; if none does, candidate 0 is
		// used.
		int sortIndex = 99999;
		for(int i = 0; i < possiblePuppets.Count; i++)
		{
			int puppetGroupSortIndex = scr_sorting.Instance.GetPositionInLayer(possiblePuppets[i].GetGroup());
			if(puppetGroupSortIndex < sortIndex)
			{
				sortIndex = puppetGroupSortIndex;
				closestIndex = i;
			}
		}
		
		return combineHandler.CheckAndExecute(group.GetBasePuppetID(), group, possiblePuppets[closestIndex].GetID(), possiblePuppets[closestIndex].GetGroup(), possiblePuppets[closestIndex]);
	}
	
	/// <summary>
	/// Lists every puppet in other groups that combineHandler.Check accepts. There is no ray test
	/// and no skipping of groups being interacted with, and one group can contribute several
	/// puppets.
	/// </summary>
	public List<scr_puppet> GetPossibleCombinationPuppets(scr_puppetGroup group)
	{
		List<scr_puppet> possiblePuppets = new List<scr_puppet>();
		if(group.GetPuppetCount() > 1)
		{
			return possiblePuppets;
		}
		
		if(combineHandler == null)
		{
			return possiblePuppets;
		}
		
		for(int i = 0; i < activePuppets.Count; i++)
		{
			//Set to this object, skip
			if(activePuppets[i] == group)
			{
				continue;
			}
			
			var puppets = activePuppets[i].GetPuppetsInGroup();
			for(int j = 0; j < puppets.Length; j++)
			{
				if(combineHandler.Check(group.GetBasePuppetID(), group, puppets[j].GetID(), activePuppets[i], puppets[j]))
				{
					possiblePuppets.Add(puppets[j]);
				}
			}
		}
		
		return possiblePuppets;
	}
	
	/// <summary>
	/// Applies the same test to the puppets of grouptwo only; a multi-puppet groupOne or a missing
	/// combineHandler gives an empty list.
	/// </summary>
	public List<scr_puppet> GetPossibleCombinationPuppets(scr_puppetGroup groupOne, scr_puppetGroup grouptwo)
	{
		List<scr_puppet> possiblePuppets = new List<scr_puppet>();
		if(groupOne.GetPuppetCount() > 1)
		{
			return possiblePuppets;
		}
		
		if(combineHandler == null)
		{
			return possiblePuppets;
		}
			
			var puppets = grouptwo.GetPuppetsInGroup();
			for(int j = 0; j < puppets.Length; j++)
			{
				if(combineHandler.Check(groupOne.GetBasePuppetID(), groupOne, puppets[j].GetID(), grouptwo, puppets[j]))
				{
					possiblePuppets.Add(puppets[j]);
				}
			}
	
		return possiblePuppets;
	}
	
	/// <summary>
	/// Array form of the overlap test. It skips puppets of the group itself and of groups being
	/// interacted with, keeps those whose collider the ray hits, and reports through hit the one
	/// whose group has the lowest layer position.
	/// </summary>
	public bool HaveCombinationOverlap(scr_puppetGroup group, scr_puppet[] puppets, out scr_puppet hit, Ray ray)
	{
		hit = null;
		
		if(group.GetPuppetCount() > 1)
		{
			return false;
		}
		
		if(combineHandler == null)
		{
			return false;
		}
		
		List<scr_puppet> possiblePuppets = new List<scr_puppet>();
		for(int i = 0; i < puppets.Length; i++)
		{
			var puppetGroup = puppets[i].GetGroup();
			
			//Set to this object, skip
			if(puppetGroup == group)
			{
				continue;
			}
			
			//Interacted - skip
			if(puppetGroup.IsInteractedWith())
			{
				continue;
			}
	
			if(HaveCombinationOverlap(group, puppets[i], ray))
			{
				possiblePuppets.Add(puppets[i]);
			}
		}
		
		if(possiblePuppets.Count == 0)
		{
			return false;
		}
		
		//Fetch the highest puppet
		int closestIndex = 0;
		int sortIndex = 99999;
		for(int i = 0; i < possiblePuppets.Count; i++)
		{
			int puppetGroupSortIndex = scr_sorting.Instance.GetPositionInLayer(possiblePuppets[i].GetGroup());
			if(puppetGroupSortIndex < sortIndex)
			{
				sortIndex = puppetGroupSortIndex;
				closestIndex = i;
			}
		}
		
		hit = possiblePuppets[closestIndex];
		return true;
	}

	/// <summary>
	/// The ray is tested against the target's own collider with a 9999-unit reach, so other
	/// colliders in front do not block it.
	/// </summary>
	public bool HaveCombinationOverlap(scr_puppetGroup group, scr_puppet puppet, Ray ray)
	{
		if(group.GetPuppetCount() > 1)
		{
			return false;
		}
		
		if(combineHandler == null)
		{
			return false;
		}
		
		var collider = puppet.GetCollider();
		RaycastHit hit;

		if(collider.Raycast(ray, out hit, 9999f))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Snaps a dropped single attachable puppet onto the nearest attachment point of another group
	/// within attachmentRadius, measured in XY. With a radius of 0.5, points at 0.3 and 0.45
	/// qualify and 0.3 wins, while a point at 0.6 is ignored. On success the group is attached and
	/// then passed to DestroyPuppet.
	/// </summary>
	public void CheckForAttachments(scr_puppetGroup group)
	{
		scr_puppet puppet = group.GetPuppet();
		AttachmentType attachesTo = puppet.GetAttachesTo();
		
		// No attachment item, skip
		if(attachesTo == AttachmentType.NONE)
		{
			return;
		}
		
		//We need to get the appropriate highest to ensure we get the correct puppet
		float distance = float.MaxValue;
		scr_attachmentPoint target = null;
			
		for(int i = 0; i < activePuppets.Count; i++)
		{
			//skip against self
			if(activePuppets[i] == group)
			{
				continue;
			}

			// Collects all points of every puppet that has a point of the wanted type; the type
			// filter below narrows them down.
			var buffer = new List<scr_attachmentPoint>();
			var groupPuppets = activePuppets[i].GetPuppetsInGroup();
			for(int j = 0; j < groupPuppets.Length; j++)
			{
				//get equipment exceptions
				if(groupPuppets[j].IsInEquipExceptions(puppet.GetID()))
				{
					continue;
				}

				if(groupPuppets[j].HaveAttachmentPointType(attachesTo))
				{
					buffer.AddRange(groupPuppets[j].GetAttachmentPoints());
				}
			}

			//Loop all the current attachments points
			//skip if not of same type
			Transform tr = puppet.GetTransform();
			for(int j = 0; j < buffer.Count; j++)
			{
				// A point qualifies when every bit of its type is also set in attachesTo.
				if((attachesTo & buffer[j].attachmentType) == buffer[j].attachmentType)
				{
					//Check if it is within range
					Vector3 aP = buffer[j].transform.position;
					
					Vector3 pPos = new Vector3(tr.position.x, tr.position.y, 0.0f);
					Vector3 obPos = new Vector3(aP.x, aP.y, 0.0f);
					
					float dist = Vector3.Distance(pPos, obPos);
					
					if(dist <= attachmentRadius && dist < distance)
					{
						distance = dist;
						target = buffer[j];
					}
				}
			}
		}

		if(target != null)
		{
			target.AttachPuppet(group);
			// DestroyPuppet removes the dropped group from activePuppets and sorting and destroys
			// its GameObject, after AttachPuppet has run.
			DestroyPuppet(group);
		}
	}

	/// <summary>
	/// Lists other puppets that have a point of the group's attachment type and do not list its ID
	/// as an exception. Props and non-attaching puppets give an empty list, and no distance check
	/// is made.
	/// </summary>
	public List<scr_puppet> GetPossibleParentingPuppets(scr_puppetGroup group)
	{
		List<scr_puppet> possiblePuppets = new List<scr_puppet>();
		scr_puppet puppet = group.GetPuppet();
		AttachmentType attachesTo = puppet.GetAttachesTo();
		
		// No attachment item or props, skip
		if(attachesTo == AttachmentType.NONE || puppet.GetPuppetType() == PuppetType.PROPS)
		{
			return possiblePuppets;
		}
		
		for(int i = 0; i < activePuppets.Count; i++)
		{
			//skip against self
			if(activePuppets[i] == group)
			{
				continue;
			}

			var groupPuppets = activePuppets[i].GetPuppetsInGroup();
			for(int j = 0; j < groupPuppets.Length; j++)
			{
				//get equipment exceptions
				if(groupPuppets[j].IsInEquipExceptions(puppet.GetID()))
				{
					continue;
				}
				
				if(groupPuppets[j].HaveAttachmentPointType(attachesTo))
				{
					possiblePuppets.Add(groupPuppets[j]);
				}
			}
		}
		
		return possiblePuppets;
	}
	
	/// <summary>
	/// Applies the same test to groupTwo only; unlike the single-group form, it does not exclude
	/// PROPS.
	/// </summary>
	public List<scr_puppet> GetPossibleParentingPuppets(scr_puppetGroup groupOne, scr_puppetGroup groupTwo)
	{
		List<scr_puppet> possiblePuppets = new List<scr_puppet>();
		scr_puppet puppet = groupOne.GetPuppet();
		AttachmentType attachesTo = puppet.GetAttachesTo();
		
		// No attachment item, skip
		if(attachesTo == AttachmentType.NONE)
		{
			return possiblePuppets;
		}

		var groupPuppets = groupTwo.GetPuppetsInGroup();
		for(int j = 0; j < groupPuppets.Length; j++)
		{
			//get equipment exceptions
			if(groupPuppets[j].IsInEquipExceptions(puppet.GetID()))
			{
				continue;
			}
			
			if(groupPuppets[j].HaveAttachmentPointType(attachesTo))
			{
				possiblePuppets.Add(groupPuppets[j]);
			}
		}

		return possiblePuppets;
	}
	
	/// <summary>
	/// True when any attachment point of puppet whose type equals attachesTo lies within
	/// attachmentRadius, in XY, of the group's transform. Unlike CheckForAttachments, the type must
	/// match exactly, and the exception check is asked of the child with the parent's ID.
	/// </summary>
	public bool InParentRange(scr_puppetGroup group, scr_puppet puppet)
	{
		scr_puppet childPuppet = group.GetPuppet();
		AttachmentType attachesTo = childPuppet.GetAttachesTo();
		
		// No attachment item, skip
		if(attachesTo == AttachmentType.NONE)
		{
			return false;
		}
		
		if(!puppet.HaveAttachmentPointType(attachesTo))
		{
			return false;
		}
		
		//Check equipment exceptions
		if(childPuppet.IsInEquipExceptions(puppet.GetID()))
		{
			return false;
		}
		
		//Check if it is within range
		Transform tr = group.GetTransform();
		var attachmentPoints = puppet.GetAttachmentPoints();
		
		for(int i = 0; i < attachmentPoints.Length; i++)
		{
			if(attachmentPoints[i].attachmentType != attachesTo)
			{
				continue;
			}
		
			Vector3 aP = attachmentPoints[i].transform.position;
			Vector3 pPos = new Vector3(tr.position.x, tr.position.y, 0.0f);
			Vector3 obPos = new Vector3(aP.x, aP.y, 0.0f);
			
			float distance = Vector3.Distance(pPos, obPos);
			
			if(distance <= attachmentRadius)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Builds a stand-alone group from PuppetParentingData with one puppet per entry. The first
	/// entry with a negative parentIndex is the base, and every other entry is attached to point
	/// attachmentIndex of the entry at parentIndex. The result goes into scr_sorting at the layer
	/// position of original but not into activePuppets, so it has no limit count, no events and no
	/// drop check.
	/// </summary>
	public GameObject CreatePreview(scr_ISceneSortable original, PuppetParentingData[] copy, bool flipped, int stampScaleIndex, Vector3 pos, Vector3 rot)
	{
		scr_puppetGroup puppetGroup = GameObject.Instantiate(masterPuppet, pos, Quaternion.Euler(rot));
		scr_puppet[] puppets = new scr_puppet[copy.Length];
		
		scr_puppet parentPuppet = null;
		int scale = 1;
		
		for(int i = 0; i < copy.Length; i++)
		{
			if(copy[i].puppet.tempEnableSkinnedMesh)
			{
				puppets[i] = GameObject.Instantiate(puppetBaseCharacters, Vector3.zero, Quaternion.identity);
			}
			else
			{
				puppets[i] = GameObject.Instantiate(puppetBase, Vector3.zero, Quaternion.identity);
			}
			
			puppets[i].Initialize(copy[i].puppet, false);
			puppets[i].SetFlip(copy[i].flipped);
			puppets[i].ChangeSkinTone(copy[i].skinTone);
			
			// Emotions map to animation names; BLASTED and DIZZY share the dizzy clip, and any
			// other value plays nothing.
			switch((scr_puppetEmotions.EmotionType)copy[i].emotion)
			{
				case scr_puppetEmotions.EmotionType.ANGRY:
					puppets[i].PlayAnimation("Humanoid Emotion Angry");
					break;
					
				case scr_puppetEmotions.EmotionType.BLASTED:
				case scr_puppetEmotions.EmotionType.DIZZY:
					puppets[i].PlayAnimation("Humanoid Emotion Dizzy");
					break;
					
				case scr_puppetEmotions.EmotionType.HAPPY:
					puppets[i].PlayAnimation("Humanoid Emotion Happy");
					break;
					
				case scr_puppetEmotions.EmotionType.SAD:
					puppets[i].PlayAnimation("Humanoid Emotion Sad");
					break;
					
				case scr_puppetEmotions.EmotionType.SCARED:
					puppets[i].PlayAnimation("Humanoid Emotion Scared");
					break;
					
				case scr_puppetEmotions.EmotionType.SICK:
					puppets[i].PlayAnimation("Humanoid Emotion Sick");
					break;
			}
		}
		
		//Create the base
		for(int i = 0; i < copy.Length; i++)
		{
			if(copy[i].parentIndex < 0)
			{
				scale = copy[i].scale;
				parentPuppet = puppets[i];
				break;
			}
		}
		
		puppetGroup.Initialize(parentPuppet, false);
		
		for(int i = 0; i < copy.Length; i++)
		{
			if(puppets[i] == parentPuppet)
			{
				continue;
			}
			
			// parentIndex indexes into copy, so each non-base entry needs a valid parent index and
			// an attachmentIndex within that parent's points.
			scr_puppet parent = puppets[copy[i].parentIndex];
			scr_attachmentPoint[] attPoints = parent.GetAttachmentPoints();
			attPoints[copy[i].attachmentIndex].AttachPuppet(puppets[i]);
			
			// The saved z rotation is applied only when the data does not reset rotation on
			// attach.
			if(!copy[i].puppet.resetRotationOnAttach)
			{
				puppets[i].GetTransform().localEulerAngles = new Vector3(0, 0, copy[i].rotation);
			}
		}
		
		//Puppets[0] is already the base and it is already attached to the puppet group
		//We just set the group Flip;
		puppetGroup.GetPuppetTransform().localEulerAngles = Vector3.zero;
		// The transform from GetPuppetTransform has its local rotation zeroed just before this, so
		// the group's rotation alone sets the facing when scale and flip are applied.
		puppetGroup.SetScaleAndFlip(stampScaleIndex, flipped);
		
		
		scr_sorting.Instance.AddObject(puppetGroup);
		int onIndex = scr_sorting.Instance.GetPositionInLayer(original);
		scr_sorting.Instance.MoveToIndex(puppetGroup, onIndex);

		return puppetGroup.gameObject;
	}
	
	/// <summary>
	/// Builds the group the same way as CreatePreview, but the puppets are initialized with true,
	/// the result is added through AddActivePuppet, and a drop check runs from one unit toward +z.
	/// </summary>
	public void CreateCopy(PuppetParentingData[] copy, bool flipped, int stampScaleIndex, Vector3 pos, Vector3 rot)
	{
		//Passed the FX first
		if(scr_puppetFeverNetwork.Instance != null && copy.Length == 1)
		{
			// A network stamp particle is sent only for a single-puppet copy while
			// scr_puppetFeverNetwork has an instance.
			scr_networkPuppetManager.Instance.SendStampParticle((uint)copy[0].puppet.GetID(), pos);
		}
		
		scr_puppetGroup puppetGroup = GameObject.Instantiate(masterPuppet, pos, Quaternion.Euler(rot));
		scr_puppet[] puppets = new scr_puppet[copy.Length];
		
		scr_puppet parentPuppet = null;
		int scale = 1;
		
		for(int i = 0; i < copy.Length; i++)
		{
			if(copy[i].puppet.tempEnableSkinnedMesh)
			{
				puppets[i] = GameObject.Instantiate(puppetBaseCharacters, Vector3.zero, Quaternion.identity);
			}
			else
			{
				puppets[i] = GameObject.Instantiate(puppetBase, Vector3.zero, Quaternion.identity);
			}
			
			puppets[i].Initialize(copy[i].puppet, true);
			puppets[i].SetFlip(copy[i].flipped);
			puppets[i].ChangeSkinTone(copy[i].skinTone);

			switch((scr_puppetEmotions.EmotionType)copy[i].emotion)
			{
				case scr_puppetEmotions.EmotionType.ANGRY:
					puppets[i].PlayAnimation("Humanoid Emotion Angry");
					break;
					
				case scr_puppetEmotions.EmotionType.BLASTED:
				case scr_puppetEmotions.EmotionType.DIZZY:
					puppets[i].PlayAnimation("Humanoid Emotion Dizzy");
					break;
					
				case scr_puppetEmotions.EmotionType.HAPPY:
					puppets[i].PlayAnimation("Humanoid Emotion Happy");
					break;
					
				case scr_puppetEmotions.EmotionType.SAD:
					puppets[i].PlayAnimation("Humanoid Emotion Sad");
					break;
					
				case scr_puppetEmotions.EmotionType.SCARED:
					puppets[i].PlayAnimation("Humanoid Emotion Scared");
					break;
					
				case scr_puppetEmotions.EmotionType.SICK:
					puppets[i].PlayAnimation("Humanoid Emotion Sick");
					break;
			}
		}
		
		//Create the base
		for(int i = 0; i < copy.Length; i++)
		{
			if(copy[i].parentIndex < 0)
			{
				scale = copy[i].scale;
				parentPuppet = puppets[i];
				break;
			}
		}
		
		puppetGroup.Initialize(parentPuppet, false);
		
		for(int i = 0; i < copy.Length; i++)
		{
			if(puppets[i] == parentPuppet)
			{
				continue;
			}
			
			scr_puppet parent = puppets[copy[i].parentIndex];
			scr_attachmentPoint[] attPoints = parent.GetAttachmentPoints();
			attPoints[copy[i].attachmentIndex].AttachPuppet(puppets[i]);
			
			if(!copy[i].puppet.resetRotationOnAttach)
			{
				puppets[i].GetTransform().localEulerAngles = new Vector3(0, 0, copy[i].rotation);
			}
		}
		
		//Puppets[0] is already the base and it is already attached to the puppet group
		//We just set the group Flip;
		puppetGroup.GetPuppetTransform().localEulerAngles = Vector3.zero;
		puppetGroup.SetScaleAndFlip(stampScaleIndex, flipped);
		
		
		AddActivePuppet(puppetGroup);
		Vector3 raycastStart = pos;
		raycastStart.z += 1.0f;
		DoDropCheck(puppetGroup, new Ray(raycastStart, -Vector3.forward));
	}
	
	/// <summary>
	/// Combination takes priority over attachment: attachments are tried only when CheckForCombine
	/// returns false and the base type is HEADGEAR or later in PuppetType's order. DoDropEffect
	/// runs in every case.
	/// </summary>
	public void DoDropCheck(scr_puppetGroup group, Ray ray)
	{
		if(!CheckForCombine(group, ray))
		{
			//Check for Attachments
			if(group.GetBasePuppetType() >= PuppetType.HEADGEAR)
			{
				CheckForAttachments(group);
			}
		}
		
		group.DoDropEffect();
	}
	
	public void HideAllPuppets()
	{
		for(int i = 0; i < activePuppets.Count; i++)
		{
			activePuppets[i].gameObject.SetActive(false);
		}
	}
	
	public void ShowAllPuppets()
	{
		for(int i = 0; i < activePuppets.Count; i++)
		{
			activePuppets[i].gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Scenery groups are stored but skip sorting, onPuppetAdded and the recount, so they do not
	/// count toward the limit until a later recount includes them.
	/// </summary>
	public void AddActivePuppet(scr_puppetGroup puppet)
	{
		activePuppets.Add(puppet);
		
		if(puppet.GetBasePuppetType() == PuppetType.SCENERY)
		{
			return;
		}
		
		scr_sorting.Instance.AddObject(puppet);
		
		if(onPuppetAdded != null)
		{
			onPuppetAdded(puppet);
		}
		
		RecalculateActivePuppetCount();
		
		// Darkens the icons on every add at or over the limit, not only on the crossing, whereas
		// brightening happens only on the crossing back.
		if(ReachedPuppetLimit())
		{
			DarkenInventoryIcons();
		}
	}
	
	/// <summary>
	/// Takes a group out of the active set and out of sorting without destroying it; the limit is
	/// sampled before the recount, as in DestroyPuppet.
	/// </summary>
	public void RemoveActivePuppet(scr_puppetGroup puppet)
	{
		if(onPuppetRemoved != null)
		{
			onPuppetRemoved(puppet);
		}
		
		bool prevLimit = ReachedPuppetLimit();
		activePuppets.Remove(puppet);
		scr_sorting.Instance.RemoveObject(puppet);
		RecalculateActivePuppetCount();
		
		if(prevLimit && !ReachedPuppetLimit())
		{
			BrightenInventoryIcons();
		}
	}
	
	/// <summary>
	/// ToArray returns a new array, so changing it does not change activePuppets.
	/// </summary>
	public scr_puppetGroup[] GetActivePuppets()
	{
		return activePuppets.ToArray();
	}
	
	/// <summary>
	/// Counts groups, whereas the limit counts puppets.
	/// </summary>
	public int GetNumberOfActive()
	{
		return activePuppets.Count;
	}
	
	public void DisableInventory()
	{
		inventoryIsActive = false;
	}
	
	public void ActivateInventory()
	{
		inventoryIsActive = true;
	}
	
	/// <summary>
	/// Linear search that returns null when the ID is unknown.
	/// </summary>
	public Sprite GetPuppetIcon(int id)
	{
		for(int i = 0; i < puppets.Count; i++)
		{
			var data = puppets[i];
			if(data.GetID() == id)
			{
				return data.inventoryIcon;
			}
		}

		return null;
	}
	
	public int GetTagIndexFromName(string tagName)
	{
		if(puppetTags == null)
		{
			return -1;
		}

		return puppetTags.GetIndex(tagName);
	}
	
	/// <summary>
	/// Advances this clothing ID's palette position and wraps around: with three tones, position 2
	/// moves to 0 and returns skinTone[0]. IDs without an entry always get skinTone[0].
	/// </summary>
	public Color GetNextSkinTone(int puppetID)
	{
		for(int i = 0; i < skinToneIndex.Length; i++)
		{
			if(skinToneIndex[i].id == puppetID)
			{
				// skinToneIndex is an array of structs, so indexing it changes the stored element
				// rather than a copy.
				skinToneIndex[i].index++;
				if(skinToneIndex[i].index >= skinTone.Length)
				{
					skinToneIndex[i].index = 0;
				}
				
				return skinTone[skinToneIndex[i].index];
			}
		}
		
		//Means no skin tone index, just return the first color
		return skinTone[0];
	}
	
	/// <summary>
	/// Cycles the same way and also reports the new position through index; index stays 0 for an
	/// unknown ID.
	/// </summary>
	public Color GetNextSkinTone(int puppetID, out int index)
	{
		index = 0;
		for(int i = 0; i < skinToneIndex.Length; i++)
		{
			if(skinToneIndex[i].id == puppetID)
			{
				skinToneIndex[i].index++;
				if(skinToneIndex[i].index >= skinTone.Length)
				{
					skinToneIndex[i].index = 0;
				}
				
				index = skinToneIndex[i].index;
				return skinTone[skinToneIndex[i].index];
			}
		}
		
		//Means no skin tone index, just return the first color
		return skinTone[0];
	}
	
	/// <summary>
	/// Returns skinTone[index] for any ID with an entry, without advancing the cycle; other IDs get
	/// skinTone[0] whatever index is.
	/// </summary>
	public Color GetSkinTone(int puppetID, int index)
	{
		for(int i = 0; i < skinToneIndex.Length; i++)
		{
			if(skinToneIndex[i].id == puppetID)
			{
				return skinTone[index];
			}
		}
		
		//Means no skin tone index, just return the first color
		return skinTone[0];
	}
	
	public bool IsInventoryActive()
	{
		return inventoryIsActive;
	}
	
	/// <summary>
	/// Sums puppets over all groups: groups of 20, 20 and 10 make 50, which reaches
	/// MAX_ACTIVE_PUPPETS.
	/// </summary>
	private void RecalculateActivePuppetCount()
	{
		activePuppetCount = 0;
		for(int i = 0; i < activePuppets.Count; i++)
		{
			activePuppetCount += activePuppets[i].GetPuppetCount();
		}
	}
	
	public bool ReachedPuppetLimit()
	{
		return activePuppetCount >= MAX_ACTIVE_PUPPETS;
	}
	
	/// <summary>
	/// Pairs a clothing puppet ID with its current position in skinTone.
	/// </summary>
	private struct PuppetSkinTone
	{
		public int index;
		public int id;
	}
}
