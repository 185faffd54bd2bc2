/*
 * Phone overlay during a game. The category banner slides between two anchored y positions with
 * iTween value tweens, and the guess bubble and correct-words panel pop in from zero scale.
 * Initialize puts the banner at its in or out place without animation and hides both panels.
 */
using UnityEngine;
using UnityEngine.UI;

// The phone's overlay during a game: the category banner, the bots' guesses and the words a player got right.
public class scr_multiplayerUI : MonoBehaviour
{
    [Header("Category")]
    public RectTransform categoryBanner;
    public Text textCategory;
    public float categoryInY = 0f;
    public float categoryOutY = 100f;

    [Header("Guess")]
    public GameObject guessBubble;
    public Text textGuess;
    public Text textGuessName;
    public Image imagePortrait;

    [Header("Correct Words")]
    public GameObject correctWords;
    public Text textCorrectWords;
    public Text textCorrectCategory;
    public Text textPlayerName;

    public void Initialize(bool showCategory)
    {
        // Stopping the "value" tweens first keeps a running slide from overwriting the position
        // set here.
        iTween.Stop(gameObject, "value");
        SetCategoryY(showCategory ? categoryInY : categoryOutY);

        guessBubble.SetActive(false);
        correctWords.SetActive(false);
    }

    public void SetCategory(string category)
    {
        textCategory.text = category;
    }

    public void MoveInCategory()
    {
        MoveCategory(categoryInY, iTween.EaseType.easeOutBack);
    }

    public void MoveOutCategory()
    {
        MoveCategory(categoryOutY, iTween.EaseType.easeInBack);
    }

    private void MoveCategory(float toY, iTween.EaseType easeType)
    {
        iTween.Stop(gameObject, "value");
        // The tween starts from the banner's current y, so a slide that is cut off carries on from
        // where it is. Each step calls SetCategoryY by name, so that private method must keep its
        // name and float parameter.
        iTween.ValueTo(gameObject, iTween.Hash("from", categoryBanner.anchoredPosition.y, "to", toY, "time", 0.4f, "easetype", easeType, "onupdate", "SetCategoryY"));
    }

    private void SetCategoryY(float y)
    {
        categoryBanner.anchoredPosition = new Vector2(categoryBanner.anchoredPosition.x, y);
    }

    public void ShowGuess(string guess, string playerName, Sprite portrait)
    {
        textGuess.text = guess;
        textGuessName.text = playerName;
        imagePortrait.sprite = portrait;

        guessBubble.SetActive(true);
        // ScaleFrom animates from zero back to the bubble's own scale, so the scale set on the
        // bubble is the size it ends at.
        iTween.ScaleFrom(guessBubble, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
    }

    public void HideGuess()
    {
        guessBubble.SetActive(false);
    }

    public void ShowCorrectWords(Word word, string category, string playerName, Material playerColor)
    {
        // Each word of the Word goes on its own line.
        textCorrectWords.text = string.Join("\n", word.GetWords());
        textCorrectCategory.text = category;
        textPlayerName.text = playerName;
        textPlayerName.color = playerColor.color;

        correctWords.SetActive(true);
        iTween.ScaleFrom(correctWords, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
    }

    public void HideCorrectWords()
    {
        correctWords.SetActive(false);
    }
}
