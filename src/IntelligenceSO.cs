/*
 * Holds AI guess data as a ScriptableObject: a flat list of GuessData entries, category names, and
 * categoryIndexes, which gives the position in guesses where each category starts. PuppetContainer
 * wraps a list of puppet IDs, which lets a list of ID lists be stored. GuessData.IsValidGuess
 * tests the puppets in play against those containers. GetGenericGuesses scans every entry, while
 * GetCategoryGuess scans one category's slice. Both drop the correct answer regardless of case,
 * any entry whose ID is in usedIDs, and any entry whose requirements the puppets do not meet.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PuppetContainer
{
    [SerializeField]
    public List<int> list = new List<int>();

    public int Count { get { return list.Count; } }
    public int this[int i] { get { return list[i]; } set { list[i] = value; } }

    public void Add(int obj)
    {
        list.Add(obj);
    }

    public void RemoveAt(int index)
    {
        list.RemoveAt(index);
    }

    public bool ContainsID(int id)
    {
        return list.Contains(id);
    }
}

[System.Serializable]
public class GuessData
{
    public int categoryIndex = 0;
    /// <summary>
    /// Set only by the constructor; GetGuessFromID and the usedIDs checks in AiGuesses compare
    /// against it.
    /// </summary>
    [SerializeField]
    private int id;
    public List<PuppetContainer> requirments = new List<PuppetContainer>();

    public string guess = string.Empty;

    public GuessData(int theID)
    {
        id = theID;
    }

    /// <summary>
    /// Returns true if there is at least one instance of each ID in the array
    /// </summary>
    /// <param name="ids"></param>
    /// <returns></returns>
    public bool IsValidGuess(int[] ids)
    {
        // An entry with no IDs in any container accepts every puppet set, including an empty one.
        if (IsEmpty())
        {
            return true;
        }

        // Otherwise each container needs at least one ID from ids: requirments [[3,4],[7]] passes
        // with {4,7} and fails with {4}. A container left empty next to filled ones can never be
        // matched, so it fails the guess.
        for (int i = 0; i < requirments.Count; i++)
        {
            bool hitAPuppet = false;
            for(int j = 0; j < ids.Length; j++){
                if (requirments[i].ContainsID(ids[j]))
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

    /// <summary>
    /// True when there are no containers or when every container holds zero IDs; a single ID
    /// anywhere makes it false.
    /// </summary>
    public bool IsEmpty()
    {
        if(requirments.Count == 0)
        {
            return true;
        }else
        {
            for(int i = 0; i < requirments.Count; i++)
            {
                if (requirments[i].Count != 0)
                {
                    //It has guesses, it isn't empty
                    return false;
                }
            }

            //All were empty, this is empty
            return true;
        }
    }

    public int GetID()
    {
        return id;
    }
}

[CreateAssetMenu(menuName = "CALVAVEX/AiGuesses")]
public class AiGuesses : ScriptableObject
{    

    public List<string> categories = new List<string>();
    public List<GuessData> guesses = new List<GuessData>();
    public List<int> categoryIndexes = new List<int>();

    /// <summary>
    /// Linear search that returns the first entry with this ID, or null when no entry has it.
    /// </summary>
    public GuessData GetGuessFromID(int id)
    {
        for(int i = 0; i < guesses.Count; i++)
        {
            if (guesses[i].GetID() == id)
            {
                return guesses[i];
            }
        }
        return null;
    }

    public GuessData[] GetGenericGuesses(int[] puppets, int[] usedIDs, string correct)
    {
        List<GuessData> validGuess = new List<GuessData>();

        for (int i = 0; i < guesses.Count; i++)
        {
            // Both sides go through ToLower, so the correct answer is skipped whatever its case.
            if (guesses[i].guess.ToLower() == correct.ToLower())
            {
                continue;
            }
            bool isUsed = false;
            //determine if it has been used
            for (int j = 0; j < usedIDs.Length; j++)
            {
                if (usedIDs[j] == guesses[i].GetID())
                {
                    isUsed = true;
                    break;
                }
            }
            if (isUsed)
            {
                continue;
            }

            if (guesses[i].IsValidGuess(puppets))
            {
                validGuess.Add(guesses[i]);
            }
        }

        return validGuess.ToArray();
    }


    /*
     * Puppets is the ID of attached puppets
     * usedIDs is all the IDs that were guessed previously (don't use same ID twice)!
     */
    public GuessData[] GetCategoryGuess(int[] puppets, int[] usedIDs, int categoryID, string correct)
    {
        List<GuessData> validGuess = new List<GuessData>();

        //Increase index by one, we assume that its the next category we want to grab
        categoryID++; 
        // categoryID has already been advanced by one. The slice runs from
        // categoryIndexes[categoryID] up to the next category's start, or to the end of guesses
        // for the last category. With categoryIndexes [0,4,9] and 12 guesses, passing 0 scans 4..8
        // and passing 1 scans 9..11.
        int max = 0;
        if ((categoryID + 1) >= categoryIndexes.Count)
        {
            max = guesses.Count;
        }else
        {
            max = categoryIndexes[categoryID+1];
        }

        // A passed categoryID of categoryIndexes.Count - 1 or more indexes past the list here and
        // throws ArgumentOutOfRangeException. Entries in categoryIndexes must ascend and stay
        // within guesses.Count.
        for (int i = categoryIndexes[categoryID]; i < max; i++)
        {
            if (guesses[i].guess.ToLower() == correct.ToLower())
            {
                continue;
            }
            bool isUsed = false;
            //determine if it has been used
            for(int j = 0; j < usedIDs.Length; j++)
            {
                if(usedIDs[j] == guesses[i].GetID())
                {
                    isUsed = true;
                    break;
                }
            }
            if (isUsed)
            {
                continue;
            }

            if (guesses[i].IsValidGuess(puppets))
            {
                validGuess.Add(guesses[i]);
            }
        }

        return validGuess.ToArray();
    }
}
