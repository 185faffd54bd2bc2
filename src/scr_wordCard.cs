using UnityEngine;

// The word card that the puppet master picks and puts in the card machine: shows a word and its category.
[RequireComponent(typeof(scr_wordCardRotate))]
public class scr_wordCard : scr_basePickUp
{
    public SuperTextMesh textWord;
    public SuperTextMesh textCategory;
    public ParticleSystem hardCardParticles;
    public Animator animator;

    private Word word;
    private string category;

    // showSynonyms: every way of saying the word, else only the first.
    public void SetWord(Word theWord, string theCategory, bool showSynonyms = true)
    {
        word = theWord;
        category = theCategory;

        textWord.text = showSynonyms ? string.Join("\n", word.GetWords()) : word.GetFirstSynonym();
        textCategory.text = category;
    }

    public Word GetWord()
    {
        return word;
    }

    public string[] GetWords()
    {
        return word.GetWords();
    }

    public string GetCategory()
    {
        return category;
    }

    public int GetCategoryID()
    {
        return word.GetCategoryID();
    }

    public int GetWordID()
    {
        return word.GetWordID();
    }

    public int GetDifficulty()
    {
        return word.GetDifficulty();
    }

    public bool IsDifficult()
    {
        return word.GetDifficulty() > 1;
    }

    public void PlayHardCardParticles()
    {
        hardCardParticles.Play();
    }

    public void StopHardCardParticles()
    {
        hardCardParticles.Stop();
    }

    public void StopFloat()
    {
        animator.ResetTrigger("startFloat");
        animator.SetTrigger("stopFloat");
    }

    public void DisableAnimator()
    {
        animator.enabled = false;
    }
}
