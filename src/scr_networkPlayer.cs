/*
 * Represents one seated player. SetUpPlayer loads an avatar prefab for the chosen mask, with
 * separate prefabs for bots. It then parents a name card to the avatar's name sign and moves the
 * object onto the given sofa location. Calling it again replaces the avatar and builds a new card,
 * because CreateAvatar clears the card reference. Score is a list of booleans: each entry is a
 * point, and each true entry is a gold point.
 */
using System.Collections.Generic;
using UnityEngine;

public class scr_networkPlayer : MonoBehaviour
{
    public scr_nameCard cardObject;
    public scr_nameCard cardBotObject;

    /// <summary>
    /// Filled from GetComponent in Start or in SetUpPlayer, whichever runs first.
    /// </summary>
    Transform transform;
    scr_nameCard currentNameCard;
    scr_animatedAvatar avatar;
    Transform sofaLocation;
    int index;
    int playerMaskIndex;
    bool isBot;
    bool haveJoined;

    string playerName = string.Empty;
    List<bool> score = new List<bool>();

    void Start()
    {
        if (transform == null)
            transform = GetComponent<Transform>();
    }

    public void SetUpPlayer(int playerIndex, string playername, int maskIndex, bool playerIsBot, Transform theSofaLocation)
    {
        if (transform == null)
            transform = GetComponent<Transform>();

        index = playerIndex;
        isBot = playerIsBot;
        sofaLocation = theSofaLocation;

        // The avatar must exist before the name card, because the card is parented to the avatar's
        // name sign.
        CreateAvatar(maskIndex);
        playerName = playername;

        CreateNameCard(playername, maskIndex);
        SetToSofa();
        haveJoined = true;
    }

    void CreateNameCard(string playername, int maskIndex)
    {
        if (currentNameCard != null)
        {
            currentNameCard.SetName(playername);
            currentNameCard.SetMaskIndex(maskIndex);
        }
        else
        {
            if (isBot)
            {
                // Bots use a separate card prefab, set up through SetUpAsBot.
                currentNameCard = Instantiate(cardBotObject);
                currentNameCard.SetUpAsBot(playername, maskIndex, -1);
            }
            else
            {
                currentNameCard = Instantiate(cardObject);
                currentNameCard.SetName(playername);
                currentNameCard.SetMaskIndex(maskIndex);
            }

            // The card sits on the name sign at local offset (0, 0.01, 0.001) with unit scale and
            // no rotation.
            currentNameCard.transform.parent = avatar.nameSign.transform;
            currentNameCard.transform.localScale = Vector3.one;
            currentNameCard.transform.localPosition = new Vector3(0.0f, 0.01f, 0.001f);
            currentNameCard.transform.localEulerAngles = Vector3.zero;

            // The card's carrier and mesh are hidden, and the name sign takes its colour from the
            // card.
            currentNameCard.DisableCardCarrier();
            currentNameCard.cardMeshRenderer.enabled = false;

            avatar.SetNameSignColor(currentNameCard);
        }
    }

    void CreateAvatar(int maskIndex)
    {
        // Destroys any previous avatar and forgets the old card, so a repeat setup swaps the
        // character.
        if (avatar != null)
            Destroy(avatar.gameObject);
        currentNameCard = null;

        scr_animatedAvatar avatarObject = LoadCharacter(maskIndex);

        // On a failed load, the method returns before instantiating anything or updating
        // playerMaskIndex.
        if (avatarObject == null)
        {
            Debug.LogError("Failed to load avatar with index: " + maskIndex);
            return;
        }

        avatar = Instantiate(avatarObject);
        avatar.transform.parent = transform;
        avatar.transform.localPosition = Vector3.zero;
        avatar.transform.localEulerAngles = Vector3.zero;
        playerMaskIndex = maskIndex;
    }

    public void Hide()
    {
        // Hide moves the avatar far away in world space. Show puts it back at its parent's origin.
        avatar.transform.position = new Vector3(9999.0f, 9999.0f, 9999.0f);
    }

    public void Show()
    {
        avatar.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
    }

    /// <summary>
    /// Maps mask indices 0 to 4 to prefab names, picking the computer variant when isBot is set;
    /// for example, index 3 for a bot loads "PlayerComputerTiger". Any other index logs an error
    /// and returns null. SetUpPlayer sets isBot before this runs.
    /// </summary>
    scr_animatedAvatar LoadCharacter(int index)
    {
        switch (index)
        {
            case 0: //Wizard

                if (isBot)
                    return Resources.Load<scr_animatedAvatar>("PlayerComputerWizard");
                else
                    return Resources.Load<scr_animatedAvatar>("PlayerWizard");

            case 1: //Witch

                if (isBot)
                    return Resources.Load<scr_animatedAvatar>("PlayerComputerSorcerer");
                else
                    return Resources.Load<scr_animatedAvatar>("PlayerWitch");

            case 2: //Bird

                if (isBot)
                    return Resources.Load<scr_animatedAvatar>("PlayerComputerBird");
                else
                    return Resources.Load<scr_animatedAvatar>("PlayerBird");

            case 3: //Tiger

                if (isBot)
                    return Resources.Load<scr_animatedAvatar>("PlayerComputerTiger");
                else
                    return Resources.Load<scr_animatedAvatar>("PlayerTiger");

            case 4: //Skeleton

                if (isBot)
                    return Resources.Load<scr_animatedAvatar>("PlayerComputerSkeleton");
                else
                    return Resources.Load<scr_animatedAvatar>("PlayerSkeleton");

            default:
                Debug.LogError("Tried to load an invalid mask with index: " + index);
                break;
        }

        return null;
    }

    public void SetToSofa()
    {
        // Reparents the whole player object and zeroes its local position and rotation.
        transform.parent = sofaLocation;
        transform.localEulerAngles = Vector3.zero;
        transform.localPosition = Vector3.zero;
    }

    public void SetScore(bool[] newScore)
    {
        // SetScore replaces the list, whereas AddScore appends to it.
        score.Clear();
        score.AddRange(newScore);
    }

    public void AddScore(bool[] scoreToAdd)
    {
        score.AddRange(scoreToAdd);
    }

    public bool[] GetCurrentScore()
    {
        return score.ToArray();
    }

    /// <summary>
    /// For example, a score of [true, false, true] gives 2 gold points and 3 total points.
    /// </summary>
    public int CountGoldPoints()
    {
        int count = 0;

        for (int i = 0; i < score.Count; i++)
        {
            if(score[i] == true)
            {
                count += 1;
            }
        }

        return count;
    }

    public int GetTotalPoints()
    {
        return score.Count;
    }


    public bool HaveJoined()
    {
        return haveJoined;
    }

    public bool IsBot()
    {
        return isBot;
    }

    public int GetPlayerIndex()
    {
        return index;
    }

    public Transform GetNameSignTransform()
    {
        if (avatar == null) return null;

        return avatar.nameSign.transform;
    }

    public scr_animatedAvatar GetAvatar()
    {
        return avatar;
    }

    public string GetName()
    {
        return playerName;
    }

    /// <summary>
    /// Relies on a name card created by SetUpPlayer.
    /// </summary>
    public Material GetColor()
    {
        return currentNameCard.GetColor();
    }

    public scr_nameCard GetNameCard()
    {
        return currentNameCard;
    }

    public int GetMaskIndex()
    {
        return playerMaskIndex;
    }
}
