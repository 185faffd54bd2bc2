/*
 * Check-box toggle driven by an scr_button. A press flips the value, shows or hides checkMark and
 * invokes onValueChanged. Hovering swaps checkBox between idleScale and hoverScale. The Value
 * setter updates the check mark without invoking onValueChanged.
 */
using Cyrobex.Multiplayer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(scr_button))]
public class scr_toggle : MonoBehaviour
{
    public UnityEvent onValueChanged;
    public Image checkMark;
    public RectTransform checkBox;
    public bool startOn;
    public Vector3 idleScale = Vector3.one;
    public Vector3 hoverScale = Vector3.one;

    private scr_button button;
    private bool value;

    public bool Value
    {
        get => value;
        set
        {
            this.value = value;
            checkMark.enabled = this.value;
            haveSetValue = true;
        }
    }

    /// <summary>
    /// Lets a value assigned through Value before Awake take precedence over startOn.
    /// </summary>
    private bool haveSetValue = false;

    private void Awake()
    {
        button = GetComponent<scr_button>();

        if (!haveSetValue)
        {
            value = startOn;
        }

        checkMark.enabled = value;

        button.onHoverEnter += OnHoverEnter;
        button.onHoverLeave += OnHoverLeave;
        button.onPressed    += OnPressed;
    }

    private void OnPressed(scr_button button)
    {
        // Only a press invokes onValueChanged; setting Value does not.
        value = !value;
        checkMark.enabled = value;
        onValueChanged.Invoke();
    }

    private void OnHoverLeave(scr_button button)
    {
        checkBox.localScale = idleScale;
    }

    private void OnHoverEnter(scr_button button)
    {
        checkBox.localScale = hoverScale;
    }
}
