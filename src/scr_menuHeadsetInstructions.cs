/*
 * Shrinks the character and then the info text to zero width and height, the text starting 0.1 s
 * later.
 */
using UnityEngine;
using UnityEngine.Events;

using DG.Tweening;

public class scr_menuHeadsetInstructions : MonoBehaviour
{
    public scr_tweenCanvasElement character, textInfo;

    public void Hide()
    {
        character.ScaleTo(new Vector3(0, 0, 1), 0.3f, 0.0f, iTween.EaseType.easeInBack);
        textInfo.ScaleTo(new Vector3(0, 0, 1), 0.3f, 0.1f, iTween.EaseType.easeInBack);
    }
}
