/*
 * Runs the VR version of the word display. It applies the same tile filter and the same gold or
 * failed flip sequence, but in much smaller units: 0.07 spacing, with copies popping to a scale of
 * 0.00174. Tiles go in a single row with no wrapping, rotations are local, and there is no audio,
 * score or typing cursor. Tile text is filled from a received char array through SetToPlayerGuess.
 * Particles arrive only through SetCorrectParticles, and a gold animation iterates them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class scr_hangmanUiVR : MonoBehaviour
{
    /// <summary>
    /// Step between tile positions on the row; each word adds a further half step.
    /// </summary>
    private const float TILE_DIFF = 0.07f;

    /// <summary>
    /// Scale the animation copies are set to at the flip step, since they are created at zero
    /// scale.
    /// </summary>
    private const float TILE_SCALE = 0.00174f;

    public scr_hangmanLetterTile letterTileObject;

    public RectTransform letterParent;

    private List<scr_hangmanLetterTile> animationTiles;

    public RectTransform animationParent;

    private List<scr_hangmanLetterTile> currentTiles;

    /// <summary>
    /// Null until SetCorrectParticles is called; the gold branch of DoCorrectAnimation iterates it.
    /// </summary>
    private ParticleSystem[] correctParticles;

    private bool isAnimating;

    public void SetCorrectParticles(ParticleSystem[] particles)
    {
        correctParticles = particles;
    }

    /// <summary>
    /// Example: "GO NOW" puts G at 0 and O at 0.07, then the word gap moves the pointer to 0.175
    /// for N. Unlike the flat UI, there is no row wrapping and no cursor or filled state to reset.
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

        Vector2 pointer = Vector2.zero;

        string[] wordsInSentence = currentWord.Split(' ');

        float appearDelay = 0;
        foreach (string word in wordsInSentence)
        {
            foreach (char c in word)
            {
                bool special = false;
                if (c == '-' || c == '&' || c == '!' || c == '?' || c == '%' || c == '/')
                {
                    special = true;
                }

                if (!special && !char.IsLetter(c))
                {
                    continue;
                }

                scr_hangmanLetterTile newTile = Instantiate(letterTileObject, letterParent);
                newTile.Init();
                RectTransform tileRect = newTile.GetComponent<RectTransform>();

                tileRect.anchoredPosition = pointer;
                appearDelay += 0.05f;
                newTile.ScaleIn(appearDelay);

                if (special)
                {
                    newTile.SetSpecialCharacter(c.ToString());
                }

                newTile.SetCorrectCharacter(c.ToString());

                pointer.x += TILE_DIFF;

                currentTiles.Add(newTile);
            }

            // A word with no tiles, such as one from a double space, marks the previous word's
            // last tile again.
            if (currentTiles != null && currentTiles.Count > 0)
            {
                currentTiles[currentTiles.Count - 1].SetIsEndOfWord();
            }
            pointer.x += TILE_DIFF / 2;
        }
        // Centres the parent on its tiles, then resets it to the origin of its anchor.
        scr_cbUtility.CenterOnChildren(letterParent);
        letterParent.anchoredPosition3D = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Writes a tile only when its text differs from the guess char. A null char or a space is
    /// passed to SetText with false, and any other char with true.
    /// </summary>
    public void SetToPlayerGuess(char[] guess)
    {
        if(currentTiles==null || currentTiles.Count==0)
            return;
        // A length mismatch is only logged. A shorter guess leaves the remaining tiles as they
        // were, and a longer one is cut off at the tile count.
        if (guess.Length != currentTiles.Count)
        {
            Debug.Log("Guess and length of tiles does not match");
        }
        int i = 0;
        foreach (char c in guess)
        {
            if (i >= currentTiles.Count)
                break;
            if (c.ToString() != currentTiles[i].GetText(false))
            {
                if (c == (char) 0 || c == ' ')
                {
                    currentTiles[i].SetText(c.ToString(), false);
                }
                else
                {
                    currentTiles[i].SetText(c.ToString(), true);
                }
            }
            i++;
        }
    }

    /// <summary>
    /// Returns early when the list is null or empty; otherwise destroys the tiles and clears the
    /// list.
    /// </summary>
    private void ResetTileContainer()
    {
        if (currentTiles == null || currentTiles.Count == 0)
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
    /// Unlike the flat UI, this takes no score, and the animation does not update one.
    /// </summary>
    public void StartCorrectAnimation(string currentWord)
    {
        if (isAnimating)
        {
            return;
        }

        StartCoroutine(DoCorrectAnimation(currentWord, TileType.GOLD));
    }

    public void StartSkipAnimation(string currentWord)
    {
        if (isAnimating)
        {
            return;
        }

        StartCoroutine(DoCorrectAnimation(currentWord, TileType.FAILED));
    }

    private enum TileType
    {
        GOLD,
        FAILED
    }

    /// <summary>
    /// Same timing as the flat version: hide and copy, pause 0.1 s, flip in over 0.3 s, hold 1.5 s,
    /// scale out 0.05 s apart, then destroy after 0.26 s.
    /// </summary>
    private IEnumerator DoCorrectAnimation(string currentWord, TileType tileType)
    {
        isAnimating = true;
        animationTiles = new List<scr_hangmanLetterTile>();

        // Without current tiles, copies are laid out on one row from currentWord, upper-cased,
        // using CreateWord's filter.
        if (currentTiles == null)
        {
            Vector2 pointer = Vector2.zero;

            string[] wordsInSentence = currentWord.Split(' ');

            foreach (string wordString in wordsInSentence)
            {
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

                    scr_hangmanLetterTile newTile = Instantiate(letterTileObject, animationParent);
                    newTile.Init();
                    RectTransform tileRect = newTile.GetComponent<RectTransform>();

                    tileRect.anchoredPosition3D = pointer;
                    tileRect.localEulerAngles = new Vector3(90, 0, 0);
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

            animationParent.anchoredPosition3D = new Vector3(0, 0, 0);
        }
        else
        {
            foreach (scr_hangmanLetterTile cTile in currentTiles)
            {
                animationTiles.Add(Instantiate(letterTileObject, animationParent));
                RectTransform tileRect = animationTiles.Last().GetComponent<RectTransform>();

                // Copies the full 3D anchored position, so each copy sits exactly over its
                // original, depth included.
                tileRect.anchoredPosition3D = cTile.GetTweener().RectTransform.anchoredPosition3D;
                tileRect.localEulerAngles = new Vector3(90, 0, 0);
                tileRect.localScale = Vector3.zero;

                animationTiles.Last().Init();
                animationTiles.Last().SetText(cTile.GetCorrectLetter(), false);
                animationTiles.Last().LockTile();

                if (tileType == TileType.GOLD)
                    animationTiles.Last().SetGoldTile();
                else
                    animationTiles.Last().SetFailedTile();

                // Originals turn edge-on about their local x axis, then are left at zero scale
                // rather than destroyed.
                cTile.GetTweener().RotateToLocal(new Vector3(90, 0, 0), 0.2f, 0, iTween.EaseType.easeInSine);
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
            // Copies pop straight to the small tile scale before rotating flat.
            tween.RectTransform.localScale = new Vector3(TILE_SCALE, TILE_SCALE, TILE_SCALE);
            tween.RotateToLocal(new Vector3(0, 0, 0), 0.3f, 0, iTween.EaseType.easeOutSine);
        }

        // Only a gold animation plays particles; a failed one has no effect here.
        if (tileType == TileType.GOLD)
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
            yield return new WaitForSeconds(0.05f);
        }
        yield return new WaitForSeconds(0.26f);

        foreach (scr_hangmanLetterTile aTile in animationTiles)
        {
            Destroy(aTile.gameObject);
        }

        yield return null;
        // Cleared one frame after the copies are destroyed, which re-enables the Start methods.
        isAnimating = false;
    }
}
