/*
 * Stores authored wrong answers for a bot as a ScriptableObject asset, each answer gated by puppet
 * requirements. BotWrongGuesses.GetValidWrongGuesses filters its list by calling
 * WrongGuess.IsValidGuess with the IDs of the puppets in play, and it keeps list order. Each
 * WrongGuess gets a fresh GUID string when it is constructed. Copy also builds a new instance, so
 * a copy does not share its source's id.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WrongGuess
{
    [SerializeField]
    public string guessName = "NEW GUESS";
    [SerializeField]
    public List<PuppetContainer> puppetRequirement = new List<PuppetContainer>();
    [SerializeField]
    public List<string> guesses = new List<string>();
    /// <summary>
    /// Private and not marked for serialization, so its value comes only from the constructor's
    /// GUID.
    /// </summary>
    string id = string.Empty;
    
    public WrongGuess()
    {
        System.Guid theid = System.Guid.NewGuid();
        id = theid.ToString();
    }

    public WrongGuess Copy()
    {
        WrongGuess copyRule = new WrongGuess();

        copyRule.guessName = guessName + " (COPY)";
        copyRule.puppetRequirement = puppetRequirement.Clone();
        copyRule.guesses = guesses.Clone();

        return copyRule;
    }

    public override bool Equals(System.Object obj)
    {

        // If parameter is null, return false.
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        WrongGuess g = (WrongGuess)obj;
        return (id == g.id && guessName == g.guessName && guesses == g.guesses &&
            puppetRequirement == g.puppetRequirement); ;
    }

    /// <summary>
    /// Each container in puppetRequirement must share at least one ID with ids: containers combine
    /// as AND, and the IDs inside one container as OR. With requirements [[1,2],[5]], ids {2,5}
    /// passes and {2} fails at the second container. An empty requirement list passes any ids.
    /// </summary>
    public bool IsValidGuess(int[] ids)
    {
        for (int i = 0; i < puppetRequirement.Count; i++)
        {
            bool hitAPuppet = false;
            for (int j = 0; j < ids.Length; j++)
            {
                if (puppetRequirement[i].ContainsID(ids[j]))
                {
                    hitAPuppet = true;
                    break;
                }
            }

            if (hitAPuppet == false)
            {
                return false;
            }
        }

        return true;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public string GetID()
    {
        return id;
    }
}

[CreateAssetMenu(menuName = "CALVAVEX/Wrong Guesses")]
public class BotWrongGuesses : ScriptableObject
{
    [SerializeField]
    public List<WrongGuess> guesses = new List<WrongGuess>();

    /// <summary>
    /// Returns a new array on each call; when no entry matches it returns an empty array, not null.
    /// </summary>
    public WrongGuess[] GetValidWrongGuesses(int[] ids)
    {
        List<WrongGuess> validGuess = new List<WrongGuess>();

        for (int i = 0; i < guesses.Count; i++)
        {
            if (guesses[i].IsValidGuess(ids))
            {
                validGuess.Add(guesses[i]);
            }
        }

        return validGuess.ToArray();
    }
}
