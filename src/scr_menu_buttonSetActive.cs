/*
 * Highlights or clears one menu tab. SetActive swaps the active and inactive images and slides
 * buttonParent's anchored position along one axis to the active or inactive value over 0.2 s.
 * iTween.ValueTo drives the slide by calling UpdateX or UpdateY by name on each update.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class scr_menu_buttonSetActive : MonoBehaviour
{
    public enum Axis
    {
        X, Y
    }

    public GameObject buttonParent;
    public Image activeObject, inactiveObject;

    public Axis axis;
    public float active, inactive;

    private RectTransform rectTransform;
    /// <summary>
    /// Starts false, so a first SetActive(false) does nothing.
    /// </summary>
    private bool isActive;

    private void Awake()
    {
        // Cached here because SetActive reads it for each tween's start value.
        rectTransform = buttonParent.GetComponent<RectTransform>();
    }

    public void SetActive(bool to)
    {
        // A repeated call with the same value is ignored, so no tween restarts.
        if (isActive == to) return;

        if (to)
        {
            isActive = true;
            inactiveObject.gameObject.SetActive(false);
            activeObject.gameObject.SetActive(true);

            if (axis == Axis.X)
            {
                // The slide starts from the current position, for example from x 20 to an active
                // value of 40 over 0.2 s.
                iTween.ValueTo(gameObject, iTween.Hash("from", rectTransform.anchoredPosition.x, "to", active, "time", 0.2f, "onupdate", "UpdateX"));
            }
            else
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", rectTransform.anchoredPosition.y, "to", active, "time", 0.2f, "onupdate", "UpdateY"));
            }
        }
        else
        {
            isActive = false;
            inactiveObject.gameObject.SetActive(true);
            activeObject.gameObject.SetActive(false);

            if (axis == Axis.X)
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", rectTransform.anchoredPosition.x, "to", inactive, "time", 0.2f, "onupdate", "UpdateX"));
            }
            else
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", rectTransform.anchoredPosition.y, "to", inactive, "time", 0.2f, "onupdate", "UpdateY"));
            }
        }
    }

    /// <summary>
    /// iTween reaches this private method through its onupdate name, so renaming it breaks the
    /// slide.
    /// </summary>
    private void UpdateX(float x)
    {

        // Copying into a Vector3 and back changes only x, leaving y as it was.
        Vector3 pos = rectTransform.anchoredPosition;
        pos.x = x;
        rectTransform.anchoredPosition = pos;
    }

    private void UpdateY(float y)
    {
        Vector3 pos = rectTransform.anchoredPosition;
        pos.y = y;
        rectTransform.anchoredPosition = pos;
    }
}
