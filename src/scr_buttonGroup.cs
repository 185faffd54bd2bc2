/*
 * Manages a row of scr_button objects as one menu. It keeps one active index and one hover index,
 * and shows them by recolouring each button's sprites and rescaling its "iconContainer" child.
 * SetActiveColor paints whole buttons for the selection, while SetHoverHighlight skips renderers
 * named "bg", so the two states layer on each other. Start wires the hover handlers to every
 * button and selects button 0. An optional delay makes the whole group pop in from zero scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_buttonGroup : MonoBehaviour
{
    public scr_button[] buttons;
    public float activateDelay;

    private int activeIndex;
    /// <summary>
    /// -1 means no button is hovered, so the hover checks in SetActiveColor and SetHoverHighlight
    /// match no index.
    /// </summary>
    private int hoverIndex = -1;
    private Vector3 hoverScale = new Vector3(1.05f, 1.05f, 1);
    private Vector3 idleScale = new Vector3(1, 1, 1);

    void Start()
    {
        for(int i=0;i<buttons.Length;i++)
        {
            buttons[i].onHoverEnter += OnHoverEnter;
            buttons[i].onHoverLeave += OnHoverLeave;
        }

        SetActiveColor(0);

        if(activateDelay > 0)
        {
            StartCoroutine(ActivateDelay());
        }
    }

    IEnumerator ActivateDelay()
    {
        // The group shrinks to nothing first so it stays invisible during the wait, then iTween
        // grows it back to unit scale over 0.3 seconds.
        transform.localScale = Vector3.zero;

        yield return new WaitForSeconds(activateDelay);

        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
    }

    void OnHoverEnter(scr_button button)
    {
        button.transform.localScale = hoverScale;

        // If the button isn't in the array, hoverIndex keeps its previous value.
        for(int i=0;i<buttons.Length;i++)
        {
            if(button == buttons[i])
            {
                hoverIndex = i;
                break;
            }
        }

        SetHoverHighlight(hoverIndex);
    }

    void OnHoverLeave(scr_button button)
    {
        button.transform.localScale = idleScale;

        int leaveIndex = 0;
        for(int i=0;i<buttons.Length;i++)
        {
            if(button == buttons[i])
            {
                leaveIndex = i;
            }
        }

        // The highlight clears only when the leaving button is the one recorded as hovered, so a
        // late leave from an older button doesn't wipe a newer hover. Passing -1 returns every
        // non-active button's icon to scale 1.
        if(hoverIndex == leaveIndex)
        {
            hoverIndex = -1;
            SetHoverHighlight(hoverIndex);
        }
    }

    public void SetActiveButton(int index)
    {
        // Selection changes are ignored unless the inventory is active. The index must lie within
        // buttons, or the array access below throws.
        if (!scr_inventory.Instance.IsInventoryActive()) return;

        SetActiveColor(index);

        activeIndex = index;

        for(int i=0;i<buttons.Length;i++)
        {
            buttons[i].transform.Find("iconContainer").localScale = Vector3.one;
        }

        buttons[index].transform.Find("iconContainer").localScale = new Vector3(1.3f, 1.3f, 1);
    }

    /// <summary>
    /// Does the same as selecting button 0, but without the inventory check.
    /// </summary>
    public void ResetButton()
    {
        SetActiveColor(0);

        activeIndex = 0;

        for(int i=0;i<buttons.Length;i++)
        {
            buttons[i].transform.Find("iconContainer").localScale = Vector3.one;
        }

        buttons[0].transform.Find("iconContainer").localScale = new Vector3(1.3f, 1.3f, 1);
    }

    void SetActiveColor(int index)
    {
        for(int i=0;i<buttons.Length;i++)
        {
            if(i == index)
            {
                SpriteRenderer[] renderers = buttons[i].GetComponentsInChildren<SpriteRenderer>();
                for(int j=0;j<renderers.Length;j++)
                {
                    renderers[j].color = new Color(1, 1, 1);
                }
            }
            else
            {
                // The hovered button keeps its current colours, so changing the selection doesn't
                // dim the button under the pointer.
                if (i != hoverIndex)
                {
                    SpriteRenderer[] renderers = buttons[i].GetComponentsInChildren<SpriteRenderer>();
                    for (int j = 0; j < renderers.Length; j++)
                    {
                        renderers[j].color = new Color(0.5f, 0.5f, 0.5f);
                    }
                }
            }
        }
    }

    void SetHoverHighlight(int index)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            if (i == index)
            {
                SpriteRenderer[] renderers = buttons[i].GetComponentsInChildren<SpriteRenderer>();
                for (int j = 0; j < renderers.Length; j++)
                {
                    // Renderers named "bg" are skipped, which leaves the background colour that
                    // SetActiveColor set.
                    if (renderers[j].name != "bg")
                    {
                        renderers[j].color = new Color(1, 1, 1);
                    }
                }
                buttons[i].transform.Find("iconContainer").localScale = new Vector3(1.2f, 1.2f, 1);
            }
            else
            {
                // Example: hovering active button 2 sets its icon to 1.2. On leave,
                // SetHoverHighlight(-1) lands in this branch and restores 1.3.
                if (i != activeIndex)
                {
                    SpriteRenderer[] renderers = buttons[i].GetComponentsInChildren<SpriteRenderer>();
                    for (int j = 0; j < renderers.Length; j++)
                    {
                        if(renderers[j].name != "bg")
                        {
                            renderers[j].color = new Color(0.5f, 0.5f, 0.5f);
                        }
                    }
                    buttons[i].transform.Find("iconContainer").localScale = Vector3.one;
                }
                else
                {
                    buttons[i].transform.Find("iconContainer").localScale = new Vector3(1.3f, 1.3f, 1);
                }
            }
        }
	}

    public void DisableGroup()
    {
        for(int i=0;i<buttons.Length;i++)
        {
            buttons[i].enabled = false;
        }
    }

    public void EnableGroup()
    {
        for(int i=0;i<buttons.Length;i++)
        {
            buttons[i].enabled = true;
        }
    }
}
