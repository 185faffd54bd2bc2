// The puppet group a controller holds, kept to stamp copies of it with the brush button.
public struct StampData
{
	public PuppetParentingData[] parentingData;
	public bool flipped;
	public int scaleIndex;
}
