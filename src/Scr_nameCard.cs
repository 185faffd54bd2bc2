/*
 * Holds one player or bot name card's state: its name, mask and colour index, stack slot, play
 * count, gold flag and used flag. It sizes the name text to fit, tints the card meshes from
 * cardColors, and writes play count and gold flag to PlayerPrefs under keys built from saveId, so
 * SetSaveID should come before IncreasePlayTimes or FlagGoldCardPicked. GetClone copies the state
 * into a new instance with its collider off.
 */
using System.Collections.Generic;
using UnityEngine;

public class scr_nameCard : MonoBehaviour
{
    public SuperTextMesh nameText;
    public bool isHighlighted;
    public HighlightingSystem.Highlighter outline;
    public Renderer cardCarrierRenderer, cardMeshRenderer;
    public List<Material> cardColors;

    public Color activeTextColor = Color.white;
    public Color inactiveTextColor = Color.white;

    /// <summary>
    /// Filled in Start only when SetUpAsBot has already set isBot, since Start checks the flag
    /// once.
    /// </summary>
    Material[] botStandardMaterials;

    string playerName = string.Empty;
    bool isBot;
    int lastUsedMask, stackIndex, colorIndex;
    int roundsPlayCount;
    bool isMarkedAsUsed;

    Vector3 startScale = Vector3.zero;

    bool isInDeck;
    bool havePickedGold;

    int id = 0;

    // used for save data
    int saveId = 0;

    private void Start()
    {
        outline = GetComponent<HighlightingSystem.Highlighter>();
        outline.seeThrough = false;
        outline.OccluderOn();

        if (isBot) botStandardMaterials = cardCarrierRenderer.materials;
    }

    public void SetUpAsBot(string botName, int characterIndex, int idNr)
    {
        isBot = true;

        SetName(botName);

        // For bots the colour index is the character index, and SetColor returns early, so their
        // materials are left as they are.
        colorIndex = lastUsedMask = characterIndex;

        id = idNr;

        isInDeck = true;
        // A high count keeps FirstTimePlaying false for bots.
        roundsPlayCount = 999;
    }
    public void SetUp(string thePlayersName, int theLastMaksID, int stack, int plays, int idNr, bool pickedGold)
    {
        SetName(thePlayersName);
        lastUsedMask = theLastMaksID;
        stackIndex = stack;

        isInDeck = true;

        // Runs after lastUsedMask and isInDeck are set above, because SetColor reads lastUsedMask.
        SetColor();

        id = idNr;

        havePickedGold = pickedGold;

        roundsPlayCount = plays;
    }

    public void IncreasePlayTimes()
    {
        // The key pads saveId to two digits, so saveId 3 writes
        // "PupperFever_Save_NameCard_Rounds03".
        roundsPlayCount++;

        // save
        PlayerPrefs.SetInt($"PupperFever_Save_NameCard_Rounds{saveId:00}", roundsPlayCount);
    }
    public void SetID(int to)
    {
        id = to;
    }

    public void SetSaveID(int to)
    {
        saveId = to;
    }
    public void SetStackIndex(int to)
    {
        stackIndex = to;
        isInDeck = true;
    }
    public void SetName(string newName)
    {
        // set name
        playerName = newName;

        // now adapt size
        nameText.size = 0.06f;
        nameText.text = playerName;

        // Text is reassigned after each size change so preferredWidth is measured at the new size.
        // A name 0.28 wide at 0.06 drops to 0.05, and drops to 0.035 if it is still at least
        // 0.2851563 wide.
        if (nameText.preferredWidth >= 0.27375f)
        {
            // reduce size
            nameText.size = 0.05f;
            nameText.text = playerName;

            if (nameText.preferredWidth >= 0.2851563f)
            {
                // reduce even more
                nameText.size = 0.035f;
                nameText.text = playerName;
            }
        }
    }
    public void SetMaskIndex(int index)
    {
        // save given index
        lastUsedMask = index;

        SetColor();
    }
    public void SetColor()
    {
        if (isBot) return;

        // lastUsedMask must be a valid index into cardColors, or the lookups below throw.
        colorIndex = lastUsedMask;

        if (isInDeck && isMarkedAsUsed)
        {
            cardMeshRenderer.material = cardColors[colorIndex];

            // Renderer.materials returns a copy, so the array is edited and assigned back. Slot 1
            // needs the carrier to have at least two materials.
            Material[] materials = cardCarrierRenderer.materials;
            materials[1] = cardColors[colorIndex];
            cardCarrierRenderer.materials = materials;
        }
        else
        {
            cardMeshRenderer.material = cardColors[colorIndex];

            Material[] materials = cardCarrierRenderer.materials;
            materials[1] = cardColors[colorIndex];
            cardCarrierRenderer.materials = materials;
        }
    }
    public string GetPlayerName()
    {
        return playerName;
    }
    public int GetLastUsedMask()
    {
        return lastUsedMask;
    }
    public int GetStackIndex()
    {
        return stackIndex;
    }
    public int GetColorIndex()
    {
        return colorIndex;
    }
    public Material GetColor()
    {
        // Throws if colorIndex is outside cardColors.
        return cardColors[colorIndex];
    }
    public Vector3 GetStartScale()
    {
        return startScale;
    }
    public void Hightlight()
    {
        isHighlighted = true;
    }
    public void DeHightlight()
    {
        isHighlighted = false;
    }
    public bool IsBot()
    {
        return isBot;
    }

    public int GetID()
    {
        return id;
    }
    public int GetSaveID()
    {
        return saveId;
    }
    public bool IsUsed()
    {
        return isMarkedAsUsed;
    }
    public int GetTimesPlayed()
    {
        return roundsPlayCount;
    }
    public bool FirstTimePlaying()
    {
        // True only when the count is exactly one, so this reflects the count after
        // IncreasePlayTimes.
        return roundsPlayCount == 1;
    }

    public bool HavePickedGold()
    {
        return havePickedGold;
    }
    public void FlagGoldCardPicked()
    {
        havePickedGold = true;

        // The flag is always true here, so 1 is stored.
        PlayerPrefs.SetInt($"PupperFever_Save_NameCard_Gold{saveId:00}", havePickedGold ? 1 : 0);
    }
    public void MarkAsUsed()
    {
        // The guard makes repeated calls do nothing. Marking only changes the text colour; the
        // card materials stay.
        if (isMarkedAsUsed == true)
        {
            // already marked
            return;
        }

        // mark as spent
        nameText.color = inactiveTextColor;

        isMarkedAsUsed = true;
    }

    public void MarkAsIdle()
    {
        if (isMarkedAsUsed == false)
        {
            // not marked
            return;
        }

        // mark as not spent
        nameText.color = activeTextColor;

        // Bot materials are skipped, matching SetColor.
        if (!isBot)
        {
            cardMeshRenderer.material = cardColors[colorIndex];

            Material[] materials = cardCarrierRenderer.materials;
            materials[1] = cardColors[colorIndex];
            cardCarrierRenderer.materials = materials;
        }

        isMarkedAsUsed = false;
    }
    public scr_nameCard GetClone()
    {
        // Instantiate copies serialized fields, so the private state is set by hand below. saveId
        // and isInDeck are not copied and stay at their defaults on the clone.
        scr_nameCard thisClone = Instantiate(this);

        // Moves the clone and all its children to layer 14.
        scr_cbUtility.SetLayerRecursively(thisClone.gameObject, 14);

        thisClone.id = id;
        thisClone.playerName = playerName;
        thisClone.lastUsedMask = lastUsedMask;
        thisClone.stackIndex = stackIndex;
        thisClone.colorIndex = colorIndex;
        thisClone.isBot = isBot;
        thisClone.roundsPlayCount = roundsPlayCount;
        thisClone.isMarkedAsUsed = isMarkedAsUsed;

        // The clone gets the active text colour even when the source card is marked as used.
        thisClone.nameText.color = activeTextColor;

        thisClone.havePickedGold = havePickedGold;

        // disable collider
        Collider collider = thisClone.GetComponent<Collider>();
        // The card needs a Collider, or GetComponent returns null and this line throws.
        collider.enabled = false;

        return thisClone;
    }
    public void DisableCardCarrier()
    {
        cardCarrierRenderer.gameObject.SetActive(false);
    }

    // used to force update
    public void CommitNameText()
    {
        nameText.text = nameText.text;
    }
}

/// <summary>
/// A serializable pair of a bot's name and character, with BIRD as the default character.
/// </summary>
[System.Serializable]
public class BotNameCard
{
    public string name = string.Empty;
    public BotCharacter character = BotCharacter.BIRD;

}
