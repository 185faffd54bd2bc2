/*
 * Builds and drives the flat-screen hangman word display. CreateWord lays out one tile per letter
 * or allowed symbol into currentTiles, starting a new row when a word would reach the right edge
 * of the panel. PostLetter and EraseLetter move the shared cursor currentIndex over those tiles,
 * skipping locked ones, and recompute filledWord after each change. GetCurrentText, GetCompareText
 * and GetHangmanGuess read the typed result back. DoCorrectAnimation swaps the tiles for gold or
 * failed copies and is gated by isAnimating so only one run is active; SetScore shows a 0–99 value
 * with one or two digit sprites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class scr_hangmanUI : MonoBehaviour
{
    /// <summary>
    /// Layout origin for the first tile in anchored-position units; TILE_DIFF is both the
    /// horizontal step between tiles and the drop to the next row.
    /// </summary>
    private const float TILE_START_X = 80f;

    private const float TILE_START_Y = -80f;

    private const float TILE_START_Z = 0f;

    private const float TILE_DIFF = 70f;

    /// <summary>
    /// Prefab cloned for every tile, both in CreateWord and for the animation copies.
    /// </summary>
    public scr_hangmanLetterTile letterTile;

    public RectTransform letterParent;

    public RectTransform animationParent;

    public ParticleSystem[] correctParticles;

    public Image scoreNumberOne;

    public Image scoreNumberTwo;

    public Sprite[] numberSprites;

    public Button skipButton;
    public scr_timePenaltyPromptCanvas timePenalty;

    /// <summary>
    /// Tiles of the word being entered, in reading order; null until the first CreateWord, and
    /// indexed by currentIndex.
    /// </summary>
    private List<scr_hangmanLetterTile> currentTiles;

    /// <summary>
    /// Temporary copies owned by DoCorrectAnimation: rebuilt at the start of every run and
    /// destroyed at its end.
    /// </summary>
    private List<scr_hangmanLetterTile> animationTiles;

    private scr_hangmanKeyboardAudio hangmanAudio;

    private RectTransform rectTransform;

    private RectTransform scoreNumberOneTransform;

    /// <summary>
    /// Computed once in Awake; DoesWordFit measures each line against its xMax.
    /// </summary>
    private Rect worldRect;

    /// <summary>
    /// Typing cursor into currentTiles, shared by PostLetter and EraseLetter.
    /// </summary>
    private int currentIndex;

    /// <summary>
    /// Set once every tile has text; while set, PostLetter ignores input and EraseLetter starts
    /// from the last tile.
    /// </summary>
    private bool filledWord;

    private bool isAnimating;

    /// <summary>
    /// Records whether the ones digit has been shifted right for a two-digit score, so the layout
    /// switch happens once per change of digit count.
    /// </summary>
    private bool scoreIsTwoNr;

    /// <summary>
    /// Makes Activate and Deactivate run their tween only on a real state change, and gates clicks.
    /// </summary>
    private bool skipButtonActive = false;

    public event Action OnClientPressedSkip;

    /// <summary>
    /// Authored scale captured in Awake, so ActivateSkipButton can restore it after
    /// DeactivateSkipButton has shrunk the button to zero.
    /// </summary>
    private Vector3 skipStartScale = Vector3.zero;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        hangmanAudio = GetComponentInChildren<scr_hangmanKeyboardAudio>();
        // Caches the panel bounds, starts the score in single-digit layout with the ones digit at
        // x 0 and the tens digit hidden, and hides the skip button until ActivateSkipButton.
        worldRect = scr_cbUtility.GetWorldRect(rectTransform, rectTransform.localScale);
        scoreNumberTwo.enabled = false;

        scoreNumberOneTransform = scoreNumberOne.GetComponent<RectTransform>();
        Vector3 pos = scoreNumberOneTransform.anchoredPosition3D;
        pos.x = 0;

        // anchoredPosition is two-dimensional, so only the x and y of pos are applied.
        scoreNumberOneTransform.anchoredPosition = pos;

        scoreIsTwoNr = false;

        skipStartScale = skipButton.transform.localScale;

        skipButton.gameObject.SetActive(false);

        skipButton.onClick.AddListener(SkipButtonPressed);
    }

    /// <summary>
    /// Ignores clicks unless the button is active; otherwise plays the click sound and raises
    /// OnClientPressedSkip.
    /// </summary>
    private void SkipButtonPressed()
    {
        if (!skipButtonActive)
        {
            return;
        }

        scr_soundhandlerMP.Instance.sndInterfaceClick.Play();
        if (OnClientPressedSkip != null)
        {
            OnClientPressedSkip();
        }
    }

    /// <summary>
    /// Restores the stored scale, then tweens up from zero over 0.3 s; a second call while already
    /// active does nothing.
    /// </summary>
    public void ActivateSkipButton()
    {
        if (skipButtonActive)
        {
            return;
        }

        // The object was deactivated in Awake, so the first activation has to switch it back on.
        if (!skipButton.isActiveAndEnabled)
            skipButton.gameObject.SetActive(true);
        skipButton.transform.localScale = skipStartScale;
        iTween.ScaleFrom(skipButton.gameObject, Vector3.zero, 0.3f);
        skipButton.enabled = true;
        skipButtonActive = true;
    }

    /// <summary>
    /// Shrinks the button to zero over 0.3 s and disables the Button component, but leaves the
    /// GameObject active for the next ActivateSkipButton.
    /// </summary>
    public void DeactivateSkipButton()
    {
        if (!skipButtonActive)
        {
            return;
        }

        iTween.ScaleTo(skipButton.gameObject, Vector3.zero, 0.3f);
        skipButton.enabled = false;
        skipButtonActive = false;
    }

    public void ShowTimePenalty(string time)
    {
        // Each call spawns a new prompt under this panel at a fixed offset.
        scr_timePenaltyPromptCanvas penaltyPrompt = Instantiate(timePenalty, this.transform);
        penaltyPrompt.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-210, 120, 0);
        penaltyPrompt.Init(time);
    }

    /// <summary>
    /// Words come from splitting on spaces. Example: "A-B C" gives tiles A, -, B at x 80, 150 and
    /// 220; the word gap moves the pointer to 290 + 35 = 325, and C goes there if 325 + 70 + 37.5
    /// is still inside the panel.
    /// </summary>
    public void CreateWord(string currentWord)
    {
        if (currentTiles == null)
        {
            currentTiles = new List<scr_hangmanLetterTile>();
        }
        else
        {
            ResetTileContainer();
        }

        hangmanAudio.ResetLetterPitch();

        Vector3 pointer = new Vector3(TILE_START_X, TILE_START_Y, TILE_START_Z);

        string[] wordsInSentence = currentWord.Split(' ');

        float appearDelay = 0;
        foreach (string word in wordsInSentence)
        {
            // DoesWordFit returns true when the word would reach the right edge, so true starts a
            // new row at the left margin, 70 units lower.
            if (DoesWordFit(word, pointer.x))
            {
                pointer.x = TILE_START_X;
                pointer.y -= TILE_DIFF;
            }
            foreach (char c in word)
            {
                bool special = false;
                if (c == '-' || c == '&' || c == '!' || c == '?' || c == '%' || c == '/')
                {
                    special = true;
                }

                // Any other character, such as an apostrophe, comma, period or digit, gets no
                // tile.
                if (!special && !char.IsLetter(c))
                {
                    continue;
                }

                scr_hangmanLetterTile newTile = Instantiate(letterTile, letterParent);
                newTile.Init();
                RectTransform tileRect=newTile.GetComponent<RectTransform>();

                tileRect.anchoredPosition =  pointer;

                // Staggers the entrance: the nth tile starts after n × 0.05 s. ScaleIn is also
                // given this GameObject and the name PlayLetterAppearSfx.
                appearDelay += 0.05f;
                newTile.ScaleIn(appearDelay,gameObject,"PlayLetterAppearSfx");
                
                if (special)
                {
                    newTile.SetSpecialCharacter(c.ToString());
                }

                newTile.SetCorrectCharacter(c.ToString());

                pointer.x += TILE_DIFF;

                currentTiles.Add(newTile);
            }
            // Marks the word's last tile. A word with no tiles, such as the empty string that a
            // double space yields, marks the previous word's last tile again.
            if (currentTiles != null && currentTiles.Count > 0)
            {
                currentTiles[currentTiles.Count - 1].SetIsEndOfWord();
            }
            // Adds half a tile of extra gap between words.
            pointer.x += TILE_DIFF / 2;
        }
        // Centres the parent on its tiles, then places it at a fixed anchored position.
        scr_cbUtility.CenterOnChildren(letterParent);
        letterParent.anchoredPosition= new Vector3(0, -140, 0);

        currentIndex = 0;
        filledWord = false;
    }

    /// <summary>
    /// Its name is the string CreateWord passes to ScaleIn; it plays the audio's letter-disappear
    /// clip.
    /// </summary>
    private void PlayLetterAppearSfx()
    {
        hangmanAudio.PlayLetterDisappear();
    }

    /// <summary>
    /// Strips characters that never get a tile, then checks whether x + length × 70 + 37.5 reaches
    /// worldRect.xMax. Example: "HELLO," at x 80 counts 5 letters, giving 467.5; the result is
    /// true, meaning a new row, when xMax ≤ 467.5.
    /// </summary>
    private bool DoesWordFit(string word, float currentX)
    {
        word = word.Replace("'", string.Empty);
        word = word.Replace("’", string.Empty);
        word = word.Replace(",", string.Empty);
        word = word.Replace(".", string.Empty);
        word = word.Replace(":", string.Empty);


        currentX += (word.Length * TILE_DIFF + 37.5f);

        if (currentX < worldRect.xMax)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Destroys every tile object and empties the list, keeping the list instance for reuse.
    /// </summary>
    private void ResetTileContainer()
    {
        if (currentTiles.Count == 0)
        {
            return;
        }

        foreach (scr_hangmanLetterTile tile in currentTiles)
        {
            Destroy(tile.gameObject);
        }

        currentTiles.Clear();
    }

    public void ClearWordTiles()
    {
        ResetTileContainer();
    }

    /// <summary>
    /// The index check runs first, so an empty list or a cursor past the end only logs.
    /// </summary>
    public void PostLetter(string letter)
    {
        if (currentIndex < 0 || currentIndex >= currentTiles.Count)
        {
            Debug.Log("Post letter with invalid tile index with: " + currentIndex);
            return;
        }

        if (filledWord)
        {
            return;
        }

        // Locked tiles are skipped by recursing on the next index. If every tile to the end is
        // locked, that recursion ends at the index check.
        if (currentTiles[currentIndex].IsLocked())
        {
            currentIndex++;
            PostLetter(letter);
            return;
        }

        hangmanAudio.PlayKeyPress();
        currentTiles[currentIndex].SetText(letter, true);

        // The cursor advances only on a case-sensitive match, capped at the last tile, so a wrong
        // letter stays put and the next keypress overwrites it. Example: with "CAT" and the cursor
        // at 0, "X" shows X and the cursor stays at 0; "C" then replaces it and the cursor moves
        // to 1.
        if (currentTiles[currentIndex].GetCorrectLetter() == letter)
        {
            currentIndex = Mathf.Min(currentTiles.Count - 1, currentIndex + 1);
        }

        CheckIfWordIsFilled();
    }

    /// <summary>
    /// True only when every tile reports text; an empty list counts as filled.
    /// </summary>
    private void CheckIfWordIsFilled()
    {
        bool isFilled = true;
        foreach (scr_hangmanLetterTile tile in currentTiles)
        {
            if (!tile.HaveText())
            {
                isFilled = false;
                break;
            }
        }

        filledWord = isFilled;
    }

    /// <summary>
    /// The bound check also lets currentIndex equal Count, which is treated as past the last tile.
    /// </summary>
    public void EraseLetter()
    {
        if (currentIndex < 0 || currentIndex > currentTiles.Count)
        {
            return;
        }
        // A filled word erases from the end. Otherwise, if the cursor sits on an empty tile, it
        // steps back one, not below 0. Example: in "CAT" with C and A typed, the cursor is at 2 on
        // the empty T, so it moves to 1 and A is cleared.
        if (filledWord)
        {
            currentIndex = currentTiles.Count - 1;
        }
        else if (currentIndex == currentTiles.Count || !currentTiles[currentIndex].HaveText())
        {
            currentIndex = Mathf.Max(0, currentIndex - 1);
        }

        bool eraseSuccess = false;
        // Walks left past locked tiles and clears the first unlocked one. If all are locked, the
        // index falls to -1 and is reset to 0 below.
        while (currentIndex >= 0)
        {
            if (!currentTiles[currentIndex].IsLocked())
            {
                currentTiles[currentIndex].SetText(string.Empty, true);
                eraseSuccess = true;
                break;
            }

            currentIndex--;
        }

        if (eraseSuccess)
        {
            hangmanAudio.PlayErase();
        }

        CheckIfWordIsFilled();

        if (currentIndex<0)
        {
            currentIndex = 0;
        }
    }

    /// <summary>
    /// Joins GetText(true) of every tile, special-character tiles included.
    /// </summary>
    public string GetCurrentText()
    {
        string text = string.Empty;
        foreach (scr_hangmanLetterTile tile in currentTiles)
        {
            text += tile.GetText(true);
        }

        return text;
    }

    /// <summary>
    /// Same join, but it skips special-character tiles and uses GetText(false).
    /// </summary>
    public string GetCompareText()
    {
        string text = string.Empty;
        foreach (scr_hangmanLetterTile tile in currentTiles)
        {
            if (tile.IsSpecialCharacter())
            {
                continue;
            }
            text += tile.GetText(false);
        }

        return text;
    }

    public MsgHangmanGuess GetHangmanGuess()
    {
        // One char per tile in tile order, so the array length always equals the tile count.
        char[] guess = new char[currentTiles.Count];
        for (int i = 0; i < currentTiles.Count; i++)
        {
            guess[i] = currentTiles[i].GetCharacter();
        }
        return new MsgHangmanGuess() { guess = guess};
    }

    public bool HaveFilledWord()
    {
        return filledWord;
    }

    /// <summary>
    /// Clamps to 0–99 and indexes numberSprites by digit, so the array needs at least ten entries.
    /// Example: 37 shows sprite 3 in the tens image and sprite 7 in the ones image.
    /// </summary>
    public void SetScore(int to)
    {
        to = Mathf.Clamp(to, 0, 99);
        if (to > 9)
        {
            // On the first two-digit value, moves the ones digit to x 40 and shows the tens image;
            // later two-digit values only swap sprites.
            if (!scoreIsTwoNr)
            {
                Vector3 pos = scoreNumberOneTransform.anchoredPosition3D;
                pos.x = 40;
                
                scoreNumberOneTransform.anchoredPosition = pos;
                scoreNumberTwo.enabled = true;
                scoreIsTwoNr = true;
            }
          
           

            int tens = to / 10;
            int ones = to % 10;
            scoreNumberTwo.sprite = numberSprites[tens];
            scoreNumberOne.sprite = numberSprites[ones];
            iTween.ScaleFrom(scoreNumberTwo.gameObject, iTween.Hash("scale", new Vector3(0.8f, 0.8f, 1f), "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
        }
        else
        {
            // Unity's overloaded bool check on the Image. When it passes, this restores the
            // single-digit layout every time.
            if (scoreNumberTwo) //if its not destroyed
            {
                Vector3 pos = scoreNumberOneTransform.anchoredPosition3D;
                pos.x = 0;
                scoreNumberOneTransform.anchoredPosition = pos;
                scoreNumberTwo.enabled = false;
                scoreIsTwoNr = false;
            }
            scoreNumberOne.sprite = numberSprites[to];
        }

        // The ones digit always bounces in from 0.8 scale; the tens digit bounces only for
        // two-digit values.
        iTween.ScaleFrom(scoreNumberOne.gameObject, iTween.Hash("scale", new Vector3(0.8f, 0.8f, 1f), "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
    }

    /// <summary>
    /// Does nothing while an animation is running; score and isGoldWord are applied only after the
    /// tiles have gone.
    /// </summary>
    public void StartCorrectAnimation(string currentWord, int score,bool isGoldWord)
    {
        if (isAnimating)
        {
            return;
        }

        StartCoroutine(DoCorrectAnimation(currentWord, TileType.GOLD,score,isGoldWord));
    }

    public void StartSkipAnimation(string currentWord)
    {
        if (isAnimating)
        {
            return;
        }

        // Failed tiles and the skip sound, with the default score of 0 and no score update.
        StartCoroutine(DoCorrectAnimation(currentWord, TileType.FAILED));
    }

    private enum TileType
    {
        GOLD,
        FAILED
    }

    /// <summary>
    /// Sequence: prepare hidden copies, then pause 0.1 s, flip the copies in over 0.3 s, hold 1.5
    /// s, and scale them out 0.05 s apart. After a further 0.26 s the copies are destroyed and the
    /// score is updated.
    /// </summary>
    private IEnumerator DoCorrectAnimation(string currentWord, TileType tileType, int score = 0,bool goldWord=false)
    {
        isAnimating = true;
        hangmanAudio.ResetLetterPitch();
        if (tileType == TileType.GOLD)
        {
            hangmanAudio.PlayCorrect();
        }
        animationTiles = new List<scr_hangmanLetterTile>();

        // Without current tiles, the copies are laid out from currentWord using CreateWord's
        // filter and wrapping, upper-cased.
        if (currentTiles == null)
        {
            Vector3 pointer = new Vector3(TILE_START_X, TILE_START_Y, TILE_START_Z);

            string[] wordsInSentence = currentWord.Split(' ');

            foreach (string wordString in wordsInSentence)
            {
                if (DoesWordFit(wordString,pointer.x))
                {
                    pointer.x = TILE_START_X;
                    pointer.y -= TILE_DIFF;
                }
                foreach (char c in wordString)
                {
                    bool special = false;
                    switch (c)
                    {
                        case '-':
                            special = true;
                            break;
                        case '&':
                            special = true;
                            break;
                        case '!':
                            special = true;
                            break;
                        case '?':
                            special = true;
                            break;
                        case '%':
                            special = true;
                            break;
                        case '/':
                            special = true;
                            break;
                    }


                    if (!special && !char.IsLetter(c))
                    {
                        continue;
                    }

                    scr_hangmanLetterTile newTile = Instantiate(letterTile, animationParent);
                    newTile.Init();
                    RectTransform tileRect = newTile.GetComponent<RectTransform>();

                    tileRect.anchoredPosition = pointer;
                    // Copies start edge-on, at 90° about x, and at zero scale, so they stay
                    // invisible until the flip step.
                    tileRect.eulerAngles = new Vector3(90, 0, 0);
                    tileRect.localScale = Vector3.zero;

                    newTile.SetText(c.ToString().ToUpper(), false);

                    if (tileType == TileType.GOLD)
                        newTile.SetGoldTile();
                    else
                        newTile.SetFailedTile();


                    pointer.x += TILE_DIFF;

                    animationTiles.Add(newTile);
                }
                pointer.x += TILE_DIFF / 2;
            }
            scr_cbUtility.CenterOnChildren(animationParent);

            animationParent.anchoredPosition = new Vector3(0, -140, 0);
        }
        else
        {
            // Each copy takes its original's position and correct letter and is locked. The
            // original turns edge-on over 0.2 s and is then left at zero scale; it is not
            // destroyed here.
            foreach (scr_hangmanLetterTile cTile in currentTiles)
            {
                animationTiles.Add(Instantiate(letterTile, animationParent));
                RectTransform tileRect = animationTiles.Last().GetComponent<RectTransform>();

                tileRect.anchoredPosition = cTile.GetTweener().RectTransform.anchoredPosition;
                tileRect.eulerAngles = new Vector3(90, 0, 0);
                tileRect.localScale = Vector3.zero;

                animationTiles.Last().Init();
                animationTiles.Last().SetText(cTile.GetCorrectLetter(), false);
                animationTiles.Last().LockTile();

                if (tileType == TileType.GOLD)
                    animationTiles.Last().SetGoldTile();
                else
                    animationTiles.Last().SetFailedTile();

                cTile.GetTweener().RotateTo(new Vector3(90, 0, 0), 0.2f, 0, iTween.EaseType.easeInSine);
            }
            yield return new WaitForSeconds(0.2f);
            foreach (scr_hangmanLetterTile cTile in currentTiles)
            {
                cTile.GetTweener().RectTransform.localScale = Vector3.zero;
            }
        }

        yield return new WaitForSeconds(0.1f);
        foreach (scr_hangmanLetterTile aTile in animationTiles)
        {
            scr_tweenCanvasElement tween = aTile.GetTweener();
            tween.RectTransform.localScale = Vector3.one;
            tween.RotateTo(new Vector3(0, 0, 0), 0.3f, 0, iTween.EaseType.easeOutSine);
           
        }
        if (tileType == TileType.FAILED)
        {
            hangmanAudio.PlaySkipped();
        }
        else
        {
            foreach (ParticleSystem ps in correctParticles)
            {
                ps.Play();
            }
        }

        yield return new WaitForSeconds(1.5f);

        foreach (scr_hangmanLetterTile tile in animationTiles)
        {
            scr_tweenCanvasElement tween = tile.GetTweener();
            tween.ScaleTo(new Vector3(0, 0, 0), 0.3f, 0, iTween.EaseType.easeInBack);
            hangmanAudio.PlayLetterDisappear();
            yield return new WaitForSeconds(0.05f);
        }
        yield return new WaitForSeconds(0.26f);

        foreach (scr_hangmanLetterTile aTile in animationTiles)
        {
            Destroy(aTile.gameObject);
        }
        // For a gold word the display counts up in three steps 0.2 s apart. Example: score 12
        // shows 10, then 11, then 12.
        if (tileType == TileType.GOLD)
        {
            if (goldWord)
            {
                score -= 3;
                for (var i = 0; i < 3; i++)
                {
                    score++;
                    SetScore(score);
                    yield return new WaitForSeconds(0.2f);
                }
            }
            else
                SetScore(score);
        }
        // Waits one frame before allowing the next animation.
        yield return null;
        isAnimating = false;
    }
}
