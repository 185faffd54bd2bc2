/*
 * Stores multiplayer words as a ScriptableObject. Each MultiplayerWord is set once through its
 * constructor and exposed only through getters. A word holds synonyms, a category name and ID, a
 * word ID, a difficulty, icon strings, quick puppet IDs and an explicit flag. MultiplayerWordList
 * keeps categories and words side by side. CategoryHaveWords checks whether any word refers to a
 * given category ID.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MultiplayerWord
{
    [SerializeField]
    private string category = string.Empty;
    [SerializeField]
    private int categoryID= -1;
    [SerializeField]
    private int wordID= -1;
    [SerializeField]
    private string[] words;
    [SerializeField]
    private int difficulty;
    [SerializeField]
    private string[] icons;
    [SerializeField]
    private int[] quickPuppets;
    [SerializeField]
    private bool isExplicit;

    /// <summary>
    /// Stores the passed arrays by reference. Later changes to them, whether made by the caller or
    /// through the getters, therefore reach this word.
    /// </summary>
    public MultiplayerWord(string[] synonyms, int diff, string categoryName, int categoryid, int id, string[] wordIcons, int[] puppets,bool explicitWord)
    {
        words = synonyms;
        category = categoryName;
        categoryID = categoryid;
        difficulty = diff;
        wordID = id;
        isExplicit = explicitWord;
        icons = wordIcons;
        quickPuppets = puppets;
    }

    public int GetID()
    {
        return wordID;
    }

    public int GetCategory()
    {
        return categoryID;
    }

    public string GetCategoryName()
    {
        return category;
    }

    public string[] GetWords()
    {
        return words;
    }

    public int GetDifficulty()
    {
        return difficulty;
    }

    public string[] GetIcons()
    {
        return icons;
    }

    public int[] GetQuickPuppetIDs()
    {
        return quickPuppets;
    }

    public bool IsExplicit()
    {
        return isExplicit;
    }
}

[CreateAssetMenu(menuName = "CALVAVEX/Multiplayer/Word List")]
public class MultiplayerWordList : ScriptableObject
{
    public List<MultiplayerCategory> categories;

    public List<MultiplayerWord> words;

    /// <summary>
    /// Returns as soon as one word is in the category. It returns false for an empty words list or
    /// for an ID that no word uses.
    /// </summary>
    public bool CategoryHaveWords(int id)
    {
        for(int i = 0; i < words.Count; i++)
        {
            if (words[i].GetCategory() == id)
            {
                return true;
            }
        }
        return false;
    }
}
