using UnityEngine;

// The tutorial's words: counts the words picked and says when the tutorial has used them all.
public class scr_tutorialCategories : MonoBehaviour
{
    public int tutorialWords = 3;

    private int wordsPicked;

    private void Start()
    {
        FindObjectOfType<scr_categories>().onPickedWord += OnPickedWord;
    }

    private void OnPickedWord(string category, string[] words)
    {
        wordsPicked++;
    }

    public bool IsOutOfWords()
    {
        return wordsPicked >= tutorialWords;
    }
}
