/*
 * Play panel with three mode buttons and an info sign for each. Hovering a mode button switches
 * its Animator to an active clip, and leaving returns it to idle. Pressing a mode button resets it
 * to idle, plays a click and sets the scr_menu state to set-up, studio or time attack. Hovering an
 * info sign slides it from x -5 to -2, and the Do...Info methods open the matching info panel
 * through the menu handler.
 */
using UnityEngine;

public class scr_panelPlay : scr_baseMenuPanel {
	#region VARIABLES
	// Main buttons
	public scr_button buttonMultiplayer;
	public scr_button buttonStudio;
	public scr_button buttonTimeAttack;

	// Infosigns
	public scr_button buttonInfoFever;
	public scr_button buttonInfoStudio;
	public scr_button buttonInfoTimeAttack;

	// The infosigns
	public RectTransform infoFever;
	public RectTransform infoStudio;
	public RectTransform infoTimeAttack;

	// Button graphics
	public Animator flameAnimB;
	public Animator flameAnimA;
	public Animator puppetAnim;
	public Animator studioAnim;
	public Animator timeAttackAnim;
	#endregion
	#region START CALLS
	protected override void Initialize() {
		base.Initialize();

		// The handlers are subscribed once here. Each mode-button handler then checks for itself
		// that the panel and the menu are active.
		buttonMultiplayer.onPressed += ButtonMultiplayer_onPressed;
		buttonStudio.onPressed += ButtonStudio_onPressed;
		buttonTimeAttack.onPressed += ButtonTimeAttack_onPressed;

		buttonStudio.onHoverEnter += ButtonStudio_onHoverEnter;
		buttonStudio.onHoverLeave += ButtonStudio_onHoverLeave;

		buttonMultiplayer.onHoverEnter += ButtonMultiplayer_onHoverEnter;
		buttonMultiplayer.onHoverLeave += ButtonMultiplayer_onHoverLeave;

		buttonTimeAttack.onHoverEnter += ButtonTimeAttack_onHoverEnter;
		buttonTimeAttack.onHoverLeave += ButtonTimeAttack_onHoverLeave;

		buttonInfoFever.onHoverEnter += OnHoverEnterInfoFever;
		buttonInfoFever.onHoverLeave += OnHoverLeaveInfoFever;

		buttonInfoStudio.onHoverEnter += OnHoverEnterInfoStudio;
		buttonInfoStudio.onHoverLeave += OnHoverLeaveInfoStudio;

		buttonInfoTimeAttack.onHoverEnter += OnHoverEnterInfoTimeAttack;
		buttonInfoTimeAttack.onHoverLeave += OnHoverLeaveInfoTimeAttack;
	}

	/// <summary>
	/// The info-sign hover handlers skip the active checks that the mode buttons use. They only
	/// shift x and keep y and z.
	/// </summary>
	private void OnHoverEnterInfoTimeAttack(scr_button button) {
		Vector3 newPos = infoTimeAttack.anchoredPosition;
		newPos.x = -2f;
		infoTimeAttack.anchoredPosition = newPos;
	}
	private void OnHoverLeaveInfoTimeAttack(scr_button button) {
		Vector3 newPos = infoTimeAttack.anchoredPosition;
		newPos.x = -5f;
		infoTimeAttack.anchoredPosition = newPos;
	}


	private void OnHoverEnterInfoStudio(scr_button button) {
		Vector3 newPos = infoStudio.anchoredPosition;
		newPos.x = -2f;
		infoStudio.anchoredPosition = newPos;
	}
	private void OnHoverLeaveInfoStudio(scr_button button) {
		Vector3 newPos = infoStudio.anchoredPosition;
		newPos.x = -5f;
		infoStudio.anchoredPosition = newPos;
	}

	private void OnHoverEnterInfoFever(scr_button button) {
		Vector3 newPos = infoFever.anchoredPosition;
		newPos.x = -2f;
		infoFever.anchoredPosition = newPos;
	}
	private void OnHoverLeaveInfoFever(scr_button button) {
		Vector3 newPos = infoFever.anchoredPosition;
		newPos.x = -5f;
		infoFever.anchoredPosition = newPos;
	}
    #endregion
    #region BUTTON EITHERS

    private void ButtonStudio_onHoverLeave(scr_button button) {
		if (!isActive || !menuHandler.IsActive()) {
			return;
		}
		// Play jumps straight to the named state, so these names must match states in each
		// Animator's controller.
		studioAnim.Play("menuStudioIdle");
	}

	private void ButtonStudio_onHoverEnter(scr_button button) {
		if (!isActive || !menuHandler.IsActive()) {
			return;
		}
		studioAnim.Play("menuStudioActive");
	}

	private void ButtonMultiplayer_onHoverLeave(scr_button button) {
		if (!isActive || !menuHandler.IsActive()) {
			return;
		}
		// Both flame Animators and the puppet Animator return to idle together, so the multiplayer
		// graphic changes as a whole.
		flameAnimA.Play("menuFlameStill");
		flameAnimB.Play("menuFlameStill");
		puppetAnim.Play("menuMultiplayerPuppetsIdle");
	}

	private void ButtonMultiplayer_onHoverEnter(scr_button button) {
		if (!isActive || !menuHandler.IsActive()) {
			return;
		}
		flameAnimA.Play("menuFlame");
		flameAnimB.Play("menuFlame");
		puppetAnim.Play("menuMultiplayerPuppetsActive");
	}

	private void ButtonTimeAttack_onHoverLeave(scr_button button) {
		if (!isActive || !menuHandler.IsActive()) {
			return;
		}
		timeAttackAnim.Play("menuTimeAttack_idle");
	}

	private void ButtonTimeAttack_onHoverEnter(scr_button button) {
		if (!isActive || !menuHandler.IsActive()) {
			return;
		}
		timeAttackAnim.Play("menuTimeAttack_active");
	}
	#region PRESSES BUTTONS
	private void ButtonMultiplayer_onPressed(scr_button button) {
		if (!isActive || !menuHandler.IsActive()) {
			return;
		}
		// Resetting to idle before the state change keeps the graphic from staying in its hover
		// pose when this panel is shown again.
		flameAnimA.Play("menuFlameStill");
		flameAnimB.Play("menuFlameStill");
		puppetAnim.Play("menuMultiplayerPuppetsIdle");
		menuHandler.PlaySoundClick();
		// Sets the menu state only after the sound and animation reset, so those run before the
		// state change takes effect.
		menuHandler.SetState(scr_menu.MenuStates.SET_UP);
	}

	private void ButtonStudio_onPressed(scr_button button) {
		if (!isActive || !menuHandler.IsActive()) {
			return;
		}
		studioAnim.Play("menuStudioIdle");
		menuHandler.PlaySoundClick();
		menuHandler.SetState(scr_menu.MenuStates.STUDIO);
	}

	private void ButtonTimeAttack_onPressed(scr_button button) {
		if (!isActive || !menuHandler.IsActive()) {
			return;
		}
		timeAttackAnim.Play("menuTimeAttack_idle");
		menuHandler.PlaySoundClick();
		menuHandler.SetState(scr_menu.MenuStates.TIME_ATTACK);
	}
	#endregion
	#region ACTIVATE AND DEACTIVATE
	public override void Activate() {
		base.Activate();
	}
	public override void Deactivate() {
		base.Deactivate();
	}
    #endregion
    #endregion
    #region INFO BUTTONS
    /// <summary>
    /// Public entry points; each does nothing unless both this panel and the menu handler are
    /// active.
    /// </summary>
    public void DoPuppetFeverInfo() {
		if (!isActive || !menuHandler.IsActive()) { return; }
		// Uses the scr_menu info panel value for this mode. The menu handler decides which info
		// panel is shown.
		menuHandler.ActivateInfoPanel(scr_menu.InfoPanel.PUPPET_FEVER);
	}

	public void DoTimeAttackInfo() {
		if (!isActive || !menuHandler.IsActive()) { return; }
		menuHandler.ActivateInfoPanel(scr_menu.InfoPanel.TIME_ATTACK);
	}

	public void DoStudioInfo() {
		if (!isActive || !menuHandler.IsActive()) { return; }
		menuHandler.ActivateInfoPanel(scr_menu.InfoPanel.STUDIO);
	}
    #endregion
}
