/*
 * Swaps a puppet's materials to show an emotion, keeping a base, an outline and an eyes material
 * on each renderer and reapplying the owner's skin tone. SetUp records the renderers and either a
 * local or a network owner. Each SetEmotion method then passes its pair of materials to
 * SetMaterials and records the new state. A repeated request for the current emotion does nothing.
 */
using UnityEngine;

public class scr_puppetEmotions : MonoBehaviour 
{
	public enum EmotionType{	DEFAULT,
								ANGRY,
								SCARED,
								SAD,
								SICK,
								HAPPY,
                                BLASTED,
                                DIZZY }
	/// <summary>
	/// This starts as DEFAULT, so the first SetEmotionDefault call changes nothing even if the
	/// renderers hold other materials.
	/// </summary>
	private EmotionType current = EmotionType.DEFAULT;
	
	public Material Outline;
	public Material PuppetMaterialDefault;
	public Material PuppetMaterialDefaultEyes;
	public Material PuppetMaterialAngry;
	public Material PuppetMaterialAngryEyes;
	public Material PuppetMaterialScared;
	public Material PuppetMaterialScaredEyes;
	public Material PuppetMaterialHappy;
	public Material PuppetMaterialHappyEyes;
	public Material PuppetMaterialSad;
	public Material PuppetMaterialSadEyes;
	public Material PuppetMaterialSick;
	public Material PuppetMaterialSickEyes;
    public Material PuppetMaterialBlasted;
    public Material PuppetMaterialBlastedEyes;
    public Material PuppetMaterialDizzy;
    public Material PuppetMaterialDizzyEyes;
    private Renderer[] rend;
    private scr_puppet owner;
    private scr_networkPuppetTest2 networkOwner;

    /// <summary>
    /// Each overload sets only its own owner field; if both are set, SetMaterials uses the local
    /// owner.
    /// </summary>
    public void SetUp(scr_puppet puppetOwner, params Renderer[] renderers)
    {
        owner = puppetOwner;
		rend = renderers;
	}

    public void SetUp(scr_networkPuppetTest2 puppetOwner, params Renderer[] renderers)
    {
        networkOwner = puppetOwner;
        rend = renderers;
    }

    public void SetEmotionDefault()
	{
		// Returning early skips rebuilding the material arrays when the emotion is unchanged.
		if (current == EmotionType.DEFAULT) return;
		SetMaterials(PuppetMaterialDefault, PuppetMaterialDefaultEyes);
		current = EmotionType.DEFAULT;
	}

	public void SetEmotionAngry()
	{
		if (current == EmotionType.ANGRY) return;
		SetMaterials(PuppetMaterialAngry, PuppetMaterialAngryEyes);
		current = EmotionType.ANGRY;
	}

	public void SetEmotionScared()
	{
		if (current == EmotionType.SCARED) return;
		SetMaterials(PuppetMaterialScared, PuppetMaterialScaredEyes);
		current = EmotionType.SCARED;
	}

	public void SetEmotionSad()
	{
		if (current == EmotionType.SAD) return;
		SetMaterials(PuppetMaterialSad, PuppetMaterialSadEyes);
		current = EmotionType.SAD;
	}

	public void SetEmotionSick()
	{
		if (current == EmotionType.SICK) return;
		SetMaterials(PuppetMaterialSick, PuppetMaterialSickEyes);
		current = EmotionType.SICK;
	}

	public void SetEmotionHappy()
	{
		if (current == EmotionType.HAPPY) return;
		SetMaterials(PuppetMaterialHappy, PuppetMaterialHappyEyes);
		current = EmotionType.HAPPY;
	}

    public void SetEmotionBlasted()
    {
        if (current == EmotionType.BLASTED) return;
        SetMaterials(PuppetMaterialBlasted, PuppetMaterialBlastedEyes);
        current = EmotionType.BLASTED;
    }

    public void SetEmotionDizzy()
    {
        if (current == EmotionType.DIZZY) return;
        SetMaterials(PuppetMaterialDizzy, PuppetMaterialDizzyEyes);
        current = EmotionType.DIZZY;
    }

    private void SetMaterials(Material theBaseMaterial, Material theEyesMaterial)
    {
        // White is used when no owner was given.
        Color theColor = Color.white;

        if (owner != null)
        {
            theColor = owner.GetSkinTone();
        }
        else if (networkOwner != null)
        {
            theColor = networkOwner.GetSkinTone();
        }


        for (int x = 0; x < rend.Length; x++)
        {
			// The new array keeps the renderer's slot count, so every renderer needs at least
			// three material slots for the writes below.
			Material[] mats = new Material[rend[x].materials.Length];
			mats[0] = theBaseMaterial;
			mats[1] = Outline;
			mats[2] = theEyesMaterial;
			rend[x].materials = mats;

			// This runs after the array is assigned so the tone lands on the new base material in
			// slot 0; Unity's material property returns an instance of that first material.
			rend[x].material.SetColor("_SkinTone", theColor);
		}
	}

    public EmotionType GetCurrentEmotion()
    {
        return current;
    }
}
