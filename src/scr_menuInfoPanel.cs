/*
 * Shows a pop-up info panel that grows in and shrinks out with DOTween, and it closes when its
 * child button is pressed. Start hooks the child button's hover and press events, hides the object
 * and registers the panel with the scene's scr_menu, which then calls Activate and Deactivate.
 * isActive and isTransitioningOff together block a reopen while the shrink tween is still running.
 */
using DG.Tweening;
using UnityEngine;

public class scr_menuInfoPanel : MonoBehaviour {
	#region VARIABLES
	// Types of panel variables
	public enum InfoPanelType {
		WELCOME,
		PUPPET_FEVER,
		STUDIO,
		MIXER,
		TIME_ATTACK,
		WIFI_ERROR
	}

	// Other variables
	public InfoPanelType panelType;
	private bool isActive = false;
	private bool isTransitioningOff = false;

	// Gets
	private scr_button button;
	private scr_menu menu;
	#endregion
	#region START CALLS
	void Start () {
		button = GetComponentInChildren<scr_button>();
		if (button != null) {
			button.onHoverEnter += OnHoverEnter;
			button.onHoverLeave += OnHoverLeave;
			button.onPressed += OnButtonPressed;
		}
		this.gameObject.SetActive(false);
		menu = GameObject.FindObjectOfType<scr_menu>();
		menu.SetInfoPanel(this);
	}
	#endregion
	#region BUTTONS
	private void OnButtonPressed(scr_button button) {
		menu.DeactivateInfoPanel();
	}
	private void OnHoverEnter(scr_button button) {
		// Hover scaling only applies while the panel is shown; the button grows from 0.0005 to
		// 0.00053, about six percent larger.
		if (!isActive) { return; }
		RectTransform rt = button.GetComponent<RectTransform>();
		if (rt != null) {
			rt.localScale = new Vector3(0.00053f, 0.00053f, 0.00053f);
		}
	}
	private void OnHoverLeave(scr_button button) {
		if (!isActive) { return; }
		RectTransform rt = button.GetComponent<RectTransform>();
		if (rt != null) {
			rt.localScale = new Vector3(0.0005f, 0.0005f, 0.0005f);
		}
	}
	#endregion
	#region ACTIVATION
	public void Activate() {
		if (isActive || isTransitioningOff) { return; }
		isActive = true;
		// Scale is reset to one first so that From() tweens from zero up to full size, even after
		// a previous shrink left it at zero.
		this.transform.localScale = Vector3.one;
		this.transform.DOScale(0f, 0.5f).From().SetEase(Ease.OutBack);
	}

	public void Deactivate() {
		if (!isActive) { return; }
		// This has to run before isActive is cleared, because OnHoverLeave ignores calls once the
		// panel is inactive; it returns the button to normal size for the next opening.
		OnHoverLeave(button);
		isActive = false;
		isTransitioningOff = true;
		transform.DOScale(0f, 0.5f).SetEase(Ease.InBack).onComplete = DeactivateGameObject;
	}

	public void DeactivateGameObject() {
		// Runs when the shrink tween completes, so Activate becomes possible again only once the
		// object is hidden.
		isTransitioningOff = false;
		this.gameObject.SetActive(false);
	}
	#endregion
}
