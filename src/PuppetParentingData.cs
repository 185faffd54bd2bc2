using UnityEngine;

// One puppet of a copied puppet group (scr_puppetGroup.GetCopy): what it is, how it looks and
// where it hangs in the group, so that scr_inventory can stamp copies of the group.
public struct PuppetParentingData
{
	public PuppetData puppet;
	public int emotion;
	public int parentIndex;
	public int attachmentIndex;
	public Color skinTone;
	public int scale;
	public bool flipped;
	public float rotation;
}
