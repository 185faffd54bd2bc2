/*
 * Hands out words grouped by category so that words repeat as rarely as possible across games.
 * Start loads the language's list into Category objects, each tracking which of its standard and
 * difficult words are still unused, then restores the saved category order and used word IDs from
 * PlayerPrefs; OnDestroy writes them back. Callers draw through SetARandomWord, through
 * GetWordSelection followed by UseWord, or through GetRandomWordHangman. Every pick consumes one
 * index from categoryOrder, which is reshuffled when it runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class scr_categories : MonoBehaviour
{
    //This class is used to obtain a random word from a list of given categories. A category and a word will be chosen based upon what has been //used before. This is designed to avoid showing the same word twice in a single game.

    private const int HANGMAN_MAX_WORD_LENGTH = 25;
    public TextMesh textCategory;
    public TextMesh textWord;
    public GameObject flagSwedish;
    public GameObject flagEnglish;
    
    /// <summary>
    /// Categories in asset order; a list index here is what categoryOrder stores and what saved
    /// word IDs map to through id / 1000 - 1.
    /// </summary>
    private List<Category> categories;
    /// <summary>
    /// Queue of category indices; each pick takes one from the front, and an empty queue is
    /// refilled by SetUpCategoryOrder.
    /// </summary>
    private List<int> categoryOrder;
    /// <summary>
    /// Holds a category ID, not a list index; it is -1 until a word is picked.
    /// </summary>
    private int currentCategory = -1;
    private Word currentWord;
    /// <summary>
    /// Last offer made by GetWordSelection; UseWord narrows it to the chosen word.
    /// </summary>
    private Word[] originalWords;
    private bool originallyEnglish;
    private bool isEnglish = true;
    /// <summary>
    /// When false, words flagged explicit are left out of every category while loading.
    /// </summary>
    private bool isExplicit = true;
    private scr_multiplayer multiplayer;
    
    public event Action<string, string[]> onPickedWord;
    public event Action onReshuffledCategories;

    void Start ()
    {

        multiplayer = FindObjectOfType<scr_multiplayer>();
        // Order matters: isExplicit must be read before LoadLanguage filters words, and
        // LoadWordFile needs categories loaded and categoryOrder created before it restores into
        // them.
        isExplicit = PlayerPrefs.GetInt("PuppetFever-Explicit", 1) == 1;

        categoryOrder = new List<int>();
        categories = LoadLanguage(I2.Loc.LocalizationManager.CurrentLanguage);

        LoadWordFile();
    }

    /// <summary>
    /// Makes every standard and difficult word available again; the saved progress is only
    /// overwritten when SaveWordFile next runs.
    /// </summary>
    public void ResetAllWords()
    {
        for (int i = 0; i < categories.Count; i++)
        {
            categories[i].ResetAvailableWords();
            categories[i].ResetDifficultAvailableWords();
        }
    }

    void OnDestroy ()
    {
        SaveWordFile();
    }
    
    /// <summary>
    /// Builds one Category per category entry in the language's asset, then files each word into
    /// every category whose ID equals the word's category value; returns null when no asset exists
    /// for the language.
    /// </summary>
    List<Category> LoadLanguage(string language)
    {
        List<Category> list = new List<Category>();

        MultiplayerWordList asset = Resources.Load<MultiplayerWordList>("Multiplayer/Multiplayer-" + language);
        if (asset == null)
        {
            Debug.LogError("Failed to load multiplayer word list for " + language);
            return null;
        }

        //Loop through all the categories to place them in the appropriate boxes.
        for (int i = 0; i < asset.categories.Count; i++)
        {
            if (asset.categories[i].HaveDlcSku())
            {
                list.Add(new Category(asset.categories[i]));
            }
            else
            {
                list.Add(new Category(asset.categories[i]));
            }
        }

        //Loop through all the words and place them in the appropriate category boxes.
        for (int i = 0; i < asset.words.Count; i++)
        {
            for (int j = 0; j < list.Count; j++)
            {
                if (asset.words[i].GetCategory() == list[j].GetID())
                {
                    // Explicit words pass only when the explicit setting is on; non-explicit words
                    // always pass.
                    if (isExplicit || (!isExplicit && !asset.words[i].IsExplicit()))
                    {
                        // AddWord sorts the word into the standard or difficult list by its
                        // difficulty.
                        list[j].AddWord(new Word(asset.words[i]));
                    }
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Appends every index 0..Count-1 and shuffles them; because it appends rather than replaces,
    /// it is only called once categoryOrder is empty.
    /// </summary>
    void SetUpCategoryOrder()
    {
        for (int i = 0; i < categories.Count; i++)
        {
            categoryOrder.Add(i);
        }

        categoryOrder.Shuffle();

        if (onReshuffledCategories != null)
        {
            onReshuffledCategories();
        }
    }

    /// <summary>
    /// Takes the next index with PopFirst, refilling the queue first when it is empty. A category
    /// with no standard words is skipped by recursing, which consumes it too; e.g. with queue [3,0]
    /// and category 3 empty, the result is 0 and the queue is left empty.
    /// </summary>
    int PickCategory()
    {
        if (categoryOrder.Count == 0)
            SetUpCategoryOrder();    //Reshuffle the categories list.

        int i = categoryOrder.PopFirst();
        if (categories[i].WordCount() <= 0)
            i = PickCategory();      //In case the category is empty. Try again.

        return i;
    }


    /// <summary>
    /// Like PickCategory, but keeps drawing until a category has both standard and difficult words,
    /// so a category holding only difficult words is passed over. Every skipped index is consumed,
    /// and the queue may be refilled part-way through the loop.
    /// </summary>
    int PickCategoryWithHard()
    {
        int i;

        //Attempt to pick categories until a category is found that contains difficult words.
        do
        {
            if (categoryOrder.Count == 0)
                SetUpCategoryOrder();    //Reshuffle the categories list.

            i = categoryOrder.PopFirst();
        } 
        while(categories[i].WordCount() <= 0 || !categories[i].HaveHard());

        return i;
    }

    //Sets a random word on each text and returns the word as a category, easier to use in the more advanced method below.
    public Word SetARandomWord()
    {
        // Draws standard words only. currentCategory takes the word's category ID so that
        // GetCurrentCategory can find the name by ID.
        int category = PickCategory();
        currentWord = categories[category].GetRandomWord();
        currentCategory = currentWord.GetCategoryID();

        textCategory.text = categories[category].GetName();
        textWord.text = string.Empty;

        string[] synonyms = currentWord.GetWords();
        // Synonyms are shown one per line, e.g. cat and kitty give cat\nkitty.
        for (int i = 0; i < synonyms.Length; i++)
        {
            if (i != 0)
            {
                textWord.text += "\n";
            }
            textWord.text += synonyms[i];
        }
        
        // Listeners get the category name shown on screen plus the word's own synonym array.
        if (onPickedWord != null)
        {
            onPickedWord(textCategory.text, currentWord.GetWords());
        }
        return currentWord;
    }

    public string GetCurrentCategory()
    {
        return GetCategoryName(currentCategory);
    }

    public string[] GetCurrentWord()
    {
        return currentWord.GetWords();
    }

    //Picks some words at random. If it is not a reroll it picks one difficult word.
    public Word[] GetWordSelection(bool isReroll)
    {
        // Three words: one difficult and two standard, or three standard on a reroll.
        return GetWordSelection(isReroll, 3);
    }

    //Assign as many random words from random categories as the size suggests. This can be called multiple times. Results will vary from random to difficult to random again.
    public Word[] GetWordSelection(bool isReroll, int size)
    {
        Word[] words = new Word[size];

        bool hasPickedDifficult = false;
        // A reroll starts as if the difficult word had already been picked, so every slot is
        // standard.
        if (isReroll) hasPickedDifficult = true;

        // Only the first slot can be difficult; e.g. size 3 without a reroll gives hard, standard,
        // standard before the shuffle, and size 0 returns an empty array.
        for (int i = 0; i < words.Length; i++)
        {
            if (!hasPickedDifficult)
            {
                int category = PickCategoryWithHard();
                words[i] = categories[category].GetRandomDifficultWord();
                hasPickedDifficult = true;
            }
            else
            {
                int category = PickCategory();
                words[i] = categories[category].GetRandomWord();
            }
        }

        // Shuffled so the position of the difficult word varies.
        words.Shuffle(); 

        // Remembered so that UseWord can narrow the offer to the chosen word; originallyEnglish
        // records the language at the time of the offer.
        originallyEnglish = isEnglish;
        originalWords = words;
        return words;
    }


    //don't show any word with a number or that names to something with a number
    public Word GetRandomWordHangman(bool difficult)
    {
        Word word = null;
        bool found = false;
        // Each rejected draw still uses up a word from its category's available list, so retries
        // keep rotating through the words.
        do
        {
            if (difficult)
            {
                int category = PickCategoryWithHard();
                word = categories[category].GetRandomDifficultWord();
            }
            else
            {
                int category = PickCategory();
                word = categories[category].GetRandomWord();
            }

            // Only the first synonym is tested, after apostrophes, commas, periods and colons are
            // stripped and é becomes e; e.g. Mr. O'Neil is tested as Mr ONeil (8 characters). The
            // returned Word keeps its original text.
            string firstSynonym = word.GetFirstSynonym();
            firstSynonym = firstSynonym.Replace("'", string.Empty);
            firstSynonym = firstSynonym.Replace("’", string.Empty);
            firstSynonym = firstSynonym.Replace(",", string.Empty);
            firstSynonym = firstSynonym.Replace(".", string.Empty);
            firstSynonym = firstSynonym.Replace(":", string.Empty);
            firstSynonym = firstSynonym.Replace("é", "e");
            // Accepted only when the cleaned text is shorter than 25 characters and
            // DoesStringContainsNumbers returns false for it.
            if(firstSynonym.Length < HANGMAN_MAX_WORD_LENGTH && !scr_cbUtility.DoesStringContainsNumbers(firstSynonym))
            {
                found = true;
            }
        } while (!found);

        return word;
    }

    //Uses the passed word, mark things as used, ready to reroll now is needed.
    public void UseWord(Word word)
    {
        // Finds the category name by ID; it stays empty if no category matches.
        string category = "";
        for (int i = 0; i < categories.Count; i++)
        {
            if (categories[i].GetID() == word.GetCategoryID())
            {
                category = categories[i].GetName();
            }
        }
        
        currentWord = word;
        currentCategory = word.GetCategoryID();
        
        // If the word is not in the current offer, index stays 0 and the first offered word is
        // kept.
        int index = 0;

        // Needs an earlier GetWordSelection, because originalWords is null until then.
        for (int i = 0; i < originalWords.Length; i++)
        {
            if (originalWords[i].GetWordID() == word.GetWordID())
            {
                index = i;
                break;
            }
        }

        // The offer shrinks to the one chosen word, so a later UseWord can only match that word.
        Word used = originalWords[index];
        originalWords = new Word[1];
        originalWords[0] = used;

        if (onPickedWord != null)
        {
            onPickedWord(category, currentWord.GetWords());
        }
    }

    /// <summary>
    /// Linear search by category ID; returns an empty string when no category matches.
    /// </summary>
    public string GetCategoryName(int id)
    {
        for (int i = 0; i < categories.Count; i++)
        {
            if (categories[i].GetID() == id)
            {
                return categories[i].GetName();
            }
        }
        return string.Empty;
    }

    //chosen language for ccrrent game (can differ from playerprefs/localized game).
    public bool IsEnglish()
    {
        return isEnglish;
    }

    /// <summary>
    /// Searches only each category's standard words and returns the first ID match, or null;
    /// difficult words are not found here.
    /// </summary>
    Word GetWordFromID(bool english, int id)
    {
        for (int i = 0; i < categories.Count; i++)
        {
            List<Word> localCat = categories[i].GetAllWords();
            for (int j = 0; j < localCat.Count; j++)
            {
                if (localCat[j].GetWordID() == id)
                {
                    return localCat[j];
                }
            }
        }
        return null;
    }

    public int GetCurrentWordID()
    {
        return currentWord.GetWordID();
    }

    public int GetCurrentWordDifficulty()
    {
        // -1 signals that no word has been picked yet.
        if (currentWord == null) return -1;
        return currentWord.GetDifficulty();
    }

    public Category[] GetAllCategories()
    {
        // The array is new, but the Category objects in it are the same ones this component draws
        // from.
        return categories.ToArray();
    }

    public int[] GetCurrentQuickSlotPuppets()
    {
        // Null when no word has been picked yet.
        if (currentWord == null) return null;
        return currentWord.GetPuppetIDs();
    }

    /// <summary>
    /// Restores, for the current language, what SaveWordFile stored: a comma-separated category
    /// order and comma-separated IDs of used standard and difficult words. Tokens that fail to
    /// parse are skipped. Must run after categories are loaded.
    /// </summary>
    private void LoadWordFile()
    {
        string cachedCategoryOrder = PlayerPrefs.GetString("PuppetFever-Save_Catergories_categories_" + I2.Loc.LocalizationManager.CurrentLanguage, string.Empty);
        string cachedStandardWords = PlayerPrefs.GetString("PuppetFever-Save_Catergories_standard_" + I2.Loc.LocalizationManager.CurrentLanguage, string.Empty);
        string cachedDifficultWords = PlayerPrefs.GetString("PuppetFever-Save_Catergories_difficult_" + I2.Loc.LocalizationManager.CurrentLanguage, string.Empty);

        List<int> ids = new List<int>();
        List<int> hardIDs = new List<int>();

        if (!string.IsNullOrEmpty(cachedCategoryOrder))
        {
            string[] parts = cachedCategoryOrder.Split(new char[] { ',' });
            for (int i = 0; i < parts.Length; i++)
            {
                int id = 0;
                // Only valid list indices are kept; e.g. 5 is dropped when there are 5 categories.
                if (int.TryParse(parts[i], out id) && id >= 0 && id < categories.Count)
                {
                    categoryOrder.Add(id);
                }
            }
        }

        if (!string.IsNullOrEmpty(cachedStandardWords))
        {
            string[] parts = cachedStandardWords.Split(new char[] { ',' });
            for (int i = 0; i < parts.Length; i++)
            {
                int id = 0;
                if (int.TryParse(parts[i], out id))
                {
                    ids.Add(id);
                }
            }
        }

        if (!string.IsNullOrEmpty(cachedDifficultWords))
        {
            string[] parts = cachedDifficultWords.Split(new char[] { ',' });
            for (int i = 0; i < parts.Length; i++)
            {
                int id = 0;
                if (int.TryParse(parts[i], out id))
                {
                    hardIDs.Add(id);
                }
            }
        }

        for (int i = 0; i < ids.Count; i++)
        {
            // e.g. 3045 maps to index 2, while 999 gives -1 and is skipped below.
            int category = (ids[i] / 1000) - 1; //I.E. 2001 = category 2 but index 1
            
            //Filter so category always follow this format...
            if (category < 0 || category >= categories.Count)
            {
                continue;
            }
            
            // An ID that matches no standard word in that category changes nothing; if marking
            // empties the available list, the category starts a fresh cycle.
            categories[category].MarkStandardWordAsUsed(ids[i]);
        }

        for (int i = 0; i < hardIDs.Count; i++)
        {
            int category = (hardIDs[i] / 1000) - 1; //I.E. 2001 = category 2 but index 1

            //Filter so category always follow this format...
            if (category < 0 || category >= categories.Count)
            {
                continue;
            }

            categories[category].MarkGoldWordAsUsed(hardIDs[i]);
        }
    }
    
    /// <summary>
    /// Runs from OnDestroy; the null check covers the case where Start never ran. An empty queue is
    /// refilled first, which also raises onReshuffledCategories, so the next session starts a full
    /// round. Order [2,0,1] is saved as 2,0,1.
    /// </summary>
    private void SaveWordFile()
    {
        if (categoryOrder == null)
        {
            return;
        }

        string cachedCategoryOrder = string.Empty;

        if (categoryOrder.Count == 0)
            SetUpCategoryOrder();

        for (int i = 0; i < categoryOrder.Count; i++)
        {
            cachedCategoryOrder += categoryOrder[i];
            if (i < categoryOrder.Count - 1)
            {
                cachedCategoryOrder += ",";
            }
        }


        // Keys include the current language, so each language keeps its own progress; if the
        // language changed after Start, these lists are stored under the new language's keys.
        PlayerPrefs.SetString("PuppetFever-Save_Catergories_categories_" + I2.Loc.LocalizationManager.CurrentLanguage, cachedCategoryOrder);
        PlayerPrefs.SetString("PuppetFever-Save_Catergories_standard_" + I2.Loc.LocalizationManager.CurrentLanguage, PrintAllStandardWords());
        PlayerPrefs.SetString("PuppetFever-Save_Catergories_difficult_" + I2.Loc.LocalizationManager.CurrentLanguage, PrintAllGoldWords());


    }

    /// <summary>
    /// Joins each category's used standard IDs and skips categories with none; e.g. 1001,1003, then
    /// nothing, then 3002 gives 1001,1003,3002.
    /// </summary>
    string PrintAllStandardWords()
    {
        string totalResult = "";
        for (int i = 0; i < categories.Count; i++)
        {
            string categoryWords = categories[i].PrintUsedStandardWords();
            if (categoryWords != "")
            {
                totalResult += categoryWords + ",";
            }
        }
        //done to remove the extra "," at the end.
        if (totalResult.Length > 0)
        {
            totalResult = totalResult.Remove(totalResult.Length - 1);
        }
        return totalResult;
    }

    /// <summary>
    /// Same joining for the used difficult words.
    /// </summary>
    string PrintAllGoldWords()
    {
        string totalResult = "";
        for (int i = 0; i < categories.Count; i++)
        {
            string categoryWords = categories[i].PrintUsedGoldWords();
            if (categoryWords != "")
            {
                totalResult += categoryWords + ",";
            }
        }
        //done to remove the extra "," at the end.
        if (totalResult.Length > 0)
        {
            totalResult = totalResult.Remove(totalResult.Length - 1);
        }
        return totalResult;
    }


}



/// <summary>
/// Holds one category's words split by difficulty, plus, for each list, the indices still unused in
/// the current cycle. GetRandomWord, GetRandomDifficultWord and the Mark methods refill an
/// available list as soon as it empties, so each word comes up once per cycle.
/// </summary>
[Serializable]
public class Category
{
    string name = string.Empty;
    int categoryID = -1;

    /// <summary>
    /// Words with difficulty below 2.
    /// </summary>
    List<Word> words;
    /// <summary>
    /// Words with difficulty 2 or more.
    /// </summary>
    List<Word> difficultWords;

    /// <summary>
    /// Indices into words (not word IDs) that are still unused in this cycle.
    /// </summary>
    List<int> availableWords;
    List<int> availableDifficultWords;

    public Category(MultiplayerCategory category)
    {
        name = category.GetName();
        categoryID = category.GetID();

        words = new List<Word>();
        difficultWords = new List<Word>();
        availableWords = new List<int>();
        availableDifficultWords = new List<int>();

        // The word lists are still empty here, so these calls only clear; AddWord adds indices as
        // words arrive.
        ResetAvailableWords();
        ResetDifficultAvailableWords();
    }

    public void ResetAvailableWords()
    {
        availableWords.Clear();
        for (int i = 0; i < words.Count; i++)
        {
            availableWords.Add(i);
        }
    }

    public void ResetDifficultAvailableWords()
    {
        availableDifficultWords.Clear();
        for (int i = 0; i < difficultWords.Count; i++)
        {
            availableDifficultWords.Add(i);
        }
    }

    /// <summary>
    /// Picks a random unused index (Random.Range with ints excludes the max), removes it and
    /// returns that word; e.g. available [0,1,2] with a roll of 1 returns words[1] and leaves
    /// [0,2]. The category must have standard words, which PickCategory ensures.
    /// </summary>
    public Word GetRandomWord()
    {
        int index = UnityEngine.Random.Range(0, availableWords.Count);
        int realWord = availableWords[index];

        availableWords.RemoveAt(index);
        if (availableWords.Count == 0)
        {
            ResetAvailableWords();
        }

        return words[realWord];
    }

    /// <summary>
    /// Same cycle over difficult words; callers in scr_categories reach it through
    /// PickCategoryWithHard, which ensures there is at least one.
    /// </summary>
    public Word GetRandomDifficultWord()
    {
        int index = UnityEngine.Random.Range(0, availableDifficultWords.Count);
        int realWord = availableDifficultWords[index];

        availableDifficultWords.RemoveAt(index);
        if (availableDifficultWords.Count == 0)
        {
            ResetDifficultAvailableWords();
        }

        return difficultWords[realWord];
    }

    /// <summary>
    /// Returns a random unused word without marking it used, refilling first if none are available.
    /// </summary>
    public Word PeekAtRandomWord()
    {
        if (availableWords.Count == 0)
        {
            ResetAvailableWords();
        }

        int index = availableWords[UnityEngine.Random.Range(0, availableWords.Count)];
        return words[index];
    }

    public Word PeekAtRandomDifficultWord()
    {
        if (availableDifficultWords.Count == 0)
        {
            ResetDifficultAvailableWords();
        }

        int index = availableDifficultWords[UnityEngine.Random.Range(0, availableDifficultWords.Count)];
        return difficultWords[index];
    }

    public bool HaveAvailableWords()
    {
        return availableWords.Count > 0;
    }

    public bool HaveAvailableDifficultWords()
    {
        return availableDifficultWords.Count > 0;
    }

    public void AddWord(Word w)
    {
        // Difficulty 2 or more goes to the difficult list; the new word's index is marked
        // available right away.
        if (w.GetDifficulty() >= 2)
        {
            difficultWords.Add(w);
            availableDifficultWords.Add(difficultWords.Count-1);
        }
        else
        {
            words.Add(w);
            availableWords.Add(words.Count-1);
        }
    }
    
    /// <summary>
    /// Removes the index by value, not by position, since List.Remove drops the first entry equal
    /// to i. Unknown IDs change nothing.
    /// </summary>
    public void MarkStandardWordAsUsed(int id)
    {
        for (int i = 0; i < words.Count; i++)
        {
            if (words[i].GetWordID() == id)
            {
                availableWords.Remove(i);
                if (availableWords.Count == 0)
                {
                    ResetAvailableWords();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Difficult-word counterpart of MarkStandardWordAsUsed.
    /// </summary>
    public void MarkGoldWordAsUsed(int id)
    {
        for (int i = 0; i < difficultWords.Count; i++)
        {
            if (difficultWords[i].GetWordID() == id)
            {
                availableDifficultWords.Remove(i);
                if (availableDifficultWords.Count == 0)
                {
                    ResetDifficultAvailableWords();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Checks the standard list first, then the difficult one, and removes the found index. An ID
    /// in neither list leaves index at -1, which matches no entry; no refill happens here, unlike
    /// in the Mark methods.
    /// </summary>
    public void UsedAWord(int wordID)
    {
        int index = -1;
        bool isStandard = false;
        for (int i = 0; i < words.Count; i++)
        {
            if (words[i].GetWordID() == wordID)
            {
                index = i;
                isStandard = true;
                break;
            }
        }
        if (!isStandard)
        {
            for (int i = 0; i < difficultWords.Count; i++)
            {
                if (difficultWords[i].GetWordID() == wordID)
                {
                    index = i;
                    break;
                }
            }
            availableDifficultWords.Remove(index);
        }
        else
        {
            availableWords.Remove(index);
        }
    }

    public int GetID()
    {
        return categoryID;
    }

    public string GetName()
    {
        return name;
    }

    public List<Word> GetAllWords()
    {
        // Returns the list itself, not a copy.
        return words;
    }

    public List<Word> GetAllDifficultWords()
    {
        return difficultWords;
    }

    public Word GetWordByID(int id)
    {
        for (int i = 0; i < words.Count; i++)
        {
            if (words[i].GetWordID() == id)
            {
                return words[i];
            }
        }

        for (int i = 0; i < difficultWords.Count; i++)
        {
            if (difficultWords[i].GetWordID() == id)
            {
                return difficultWords[i];
            }
        }

        return null;
    }

    public int WordCount()
    {
        // Counts standard words only, whether they are used or not.
        return words.Count;
    }

    public int WordDifficultCount()
    {
        return difficultWords.Count;
    }

    public bool HaveHard()
    {
        return difficultWords.Count > 0;
    }

    /// <summary>
    /// Lists the word IDs of standard words whose indices are missing from availableWords,
    /// separated by commas. Right after a refill nothing is listed, so a finished cycle is not
    /// carried into the save.
    /// </summary>
    public string PrintUsedStandardWords()
    {
        string result = string.Empty;
        bool first = true;
        for (int i = 0; i < words.Count; i++)
        {
            if (!availableWords.Contains(i))
            {
                if (!first)
                {
                    result += ",";
                }
                else
                {
                    first = false;
                }
                result += words[i].GetWordID();
            }
        }
        return result;
    }

    /// <summary>
    /// Same format for difficult words.
    /// </summary>
    public string PrintUsedGoldWords()
    {
        string result = string.Empty;
        bool first = true;
        for (int i = 0; i < difficultWords.Count; i++)
        {
            if (!availableDifficultWords.Contains(i))
            {
                if (!first)
                {
                    result += ",";
                }
                else
                {
                    first = false;
                }
                result += difficultWords[i].GetWordID();
            }
        }
        return result;
    }
}


/// <summary>
/// One word entry: its synonyms (the first is tested by hangman), category and word IDs,
/// difficulty, icons, puppet IDs and explicit flag, taken from a MultiplayerWord or built from a
/// single string.
/// </summary>
[Serializable]
public class Word
{
    private string[] words;
    private string[] icons;
    private int[] puppets;
    private int difficulty;
    private bool isExplicit;

    private int categoryID = -1;
    private int wordID = -1;
    
    public Word(MultiplayerWord w)
    {
        words = w.GetWords();
        categoryID = w.GetCategory();
        wordID = w.GetID();
        difficulty = w.GetDifficulty();
        icons = w.GetIcons();
        puppets = w.GetQuickPuppetIDs();
        isExplicit = w.IsExplicit();
    }

    /// <summary>
    /// Builds a word with a single synonym; icons and puppets stay null and isExplicit stays false.
    /// </summary>
    public Word(string w, int cID, int wID, int diff)
    {
        words = new string[1];
        words[0] = w;
        categoryID = cID;
        wordID = wID;
        difficulty = diff;
    }

    public int GetWordCount()
    {
        return words.Length;
    }

    public string[] GetWords()
    {
        return words;
    }

    public string GetFirstSynonym()
    {
        // Empty string when words is null.
        if (words == null)
        {
            return string.Empty;
        }
        return words[0];
    }

    public int GetCategoryID()
    {
        return categoryID;
    }

    public int GetWordID()
    {
        return wordID;
    }

    public int GetDifficulty()
    {
        return difficulty;
    }

    public string[] GetIcons()
    {
        return icons;
    }

    public int[] GetPuppetIDs()
    {
        return puppets;
    }

    /// <summary>
    /// Two words match when their word IDs are equal; null never matches.
    /// </summary>
    public bool Compare(Word w)
    {
        if (w == null) return false;
        return w.GetWordID() == wordID;
    }
}
