/*
 * Builds and queries the localized category and word catalogue for multiplayer. SetUpCategories
 * must run before GetWord or GetCategory. It loads the language's word list resource, creates one
 * category per entry, and files each word under every category whose ID matches the word's
 * category.
 */
using System.Collections.Generic;
using UnityEngine;

public class scr_categoryClient : MonoBehaviour
{
    private List<Category> categories;

    private void Awake()
    {
        ServiceProvider.Instance.RegisterService<scr_categoryClient>(this);
    }

    public void SetUpCategories(string language)
    {
        categories = LoadLanguage(language);
    }

    private List<Category> LoadLanguage(string language)
    {
        List<Category> loadedCategories = new List<Category>();
        MultiplayerWordList wordList = Resources.Load<MultiplayerWordList>("Multiplayer/Multiplayer-" + language);

        if (wordList == null)
        {
            Debug.LogError("Failed to load multiplayer word list for " + language);
            // A missing resource leaves categories null.
            return null;
        }

        for (int i = 0; i < wordList.categories.Count; i++) loadedCategories.Add(new Category(wordList.categories[i]));
        for (int i = 0; i < wordList.words.Count; i++)
        {
            for (int j = 0; j < loadedCategories.Count; j++)
            {
                // Scans every word against every category; a word whose category matches none is
                // dropped.
                if (wordList.words[i].GetCategory() == loadedCategories[j].GetID()) loadedCategories[j].AddWord(new Word(wordList.words[i]));
            }
        }

        return loadedCategories;
    }

    public Word GetWord(int wordID, int categoryID)
    {
        for (int i = 0; i < categories.Count; i++)
        {
            // The first category with the ID wins, and the word lookup is left to that category.
            if (categories[i].GetID() == categoryID) return categories[i].GetWordByID(wordID);
        }

        return null;
    }

    public string GetCategory(int categoryID)
    {
        for (int i = 0; i < categories.Count; i++)
        {
            if (categories[i].GetID() == categoryID) return categories[i].GetName();
        }

        // An unknown ID gives an empty name rather than null.
        return string.Empty;
    }
}
