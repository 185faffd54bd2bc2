/*
 * Lets a player stop the card machine by pressing it, then pick the guessing audience player by
 * aiming a controller ray at an avatar and releasing the action button. The constructor adds a
 * collider and a button to the card machine and wires the hover and press handlers. A press starts
 * the ChoosePlayer coroutine, which polls the ray once per frame. haveStopped gates every handler
 * from the press until the coroutine ends without a pick, and selectionMarker carries the current
 * pick between frames. Dispose destroys the objects the constructor created.
 */
using System;
using System.Collections;
using Cyrobex.Multiplayer;
using UnityEngine;
using UnityEngine.Networking;

public class scr_guessInputNoControls : scr_baseGuessInput
{
	private scr_multiplayer multiplayer;

	private GameObject selectionMarker;

	private scr_controller activeController;

	private scr_button wordCardButton;

	private bool haveStopped;

	private bool stoppedThisFrame;

	private bool hasHighlighted;

	private bool isHovering;

	private BoxCollider wordCardCollider;

	public scr_guessInputNoControls(scr_multiplayer theMultiplayer)
	{
		multiplayer = theMultiplayer;
		isHovering = false;
		GameObject cardMachine = multiplayer.cardMachine.gameObject;
		wordCardCollider = cardMachine.AddComponent<BoxCollider>();
		wordCardButton = cardMachine.AddComponent<scr_button>();
		wordCardButton.animatePress = false;
		// The collider gives the added button a pressable volume on the card machine.
		wordCardCollider.size = new Vector3(0.56f, 1.24f, 0.33f);
		GameObject selectionMarkerPrefab = Resources.Load<GameObject>("LobbySelection");
		// The marker is parked far off at 9999 on each axis, which is how this class hides it
		// whenever nothing is selected.
		selectionMarker = UnityEngine.Object.Instantiate(selectionMarkerPrefab, new Vector3(9999f, 9999f, 9999f), default(Quaternion));
		wordCardButton.onPressed += OnStopPressed;
		wordCardButton.onHoverEnter += OnHover;
		wordCardButton.onHoverLeave += OnLeave;
	}

	private void OnLeave(scr_button button)
	{
		// isHovering makes enter and leave act once per transition, and after a stop all hover
		// effects are suppressed.
		if (isHovering && !haveStopped)
		{
			isHovering = false;
			scr_soundhandlerMP.Instance.sndCardHolderHover[1].Play();
			// Clearing the opposite trigger keeps a still-pending HoverStart from firing on the
			// Animator after HoverExit.
			multiplayer.cardMachine.ResetTrigger("HoverStart");
			multiplayer.cardMachine.SetTrigger("HoverExit");
		}
	}

	private void OnHover(scr_button button)
	{
		if (!isHovering && !haveStopped)
		{
			isHovering = true;
			scr_soundhandlerMP.Instance.sndCardHolderHover[0].Play();
			multiplayer.cardMachine.ResetTrigger("HoverExit");
			multiplayer.cardMachine.SetTrigger("HoverStart");
		}
	}

	private void OnStopPressed(scr_button button)
	{
		// Only the first press is handled; haveStopped is cleared again only when ChoosePlayer
		// ends without a pick.
		if (!haveStopped)
		{
			if (multiplayer.isNetwork)
			{
				NetworkServer.SendToAll(4025, new MsgFlag());
			}
			multiplayer.cardMachine.SetTrigger("GrabCard");
			haveStopped = true;
			stoppedThisFrame = true;
			scr_soundhandlerMP.Instance.Buzzer();
			scr_soundhandlerMP.Instance.sndDrumroll.Play();
			activeController = button.GetPressedController();
			activeController.ChangeToCardPickUp(multiplayer.GetCurrentWordCard().transform, true);
			OnTriggeredGuess(GuessInputType.NO_INPUT, activeController);
			// The coroutine runs on the multiplayer component, so that component's frames drive
			// it.
			multiplayer.StartCoroutine(ChoosePlayer());
		}
	}

	private IEnumerator ChoosePlayer()
	{
		Transform tableTransform = multiplayer.sofa.transform.Find("actionPointDefault");
		scr_inventory.Instance.HideAllPuppets();
		scr_audiencePlayer[] audiencePlayers = multiplayer.GetAudiencePlayers();
		scr_controlHandler hudCursor = multiplayer.controlHandler;
		int selectedPlayer = -1;
		int lastSelectedPlayer = -1;
		bool wasSelected = false;
		bool firstStop = false;
		bool correct = false;
		multiplayer.ChangeToActionCam(tableTransform);
		for (int i = 0; i < audiencePlayers.Length; i++)
		{
			audiencePlayers[i].avatar.ResetTriggers();
			audiencePlayers[i].avatar.PresentNameSign();
		}
		// Loops once per frame until the action button is released, either on a player
		// (wasSelected) or on nothing (firstStop).
		while (!wasSelected && !firstStop)
		{
			int prevSelectedPlayer = selectedPlayer;
			bool canSelectPlayer = false;
			Ray gameControllerRay = activeController.GetRay();
			// Restricts the raycast to the layers set in this bit mask.
			int layerMask = 16384;
			RaycastHit hit;
			if (Physics.Raycast(gameControllerRay, out hit, 9999f, layerMask))
			{
				for (int i = 0; i < audiencePlayers.Length; i++)
				{
					if (hit.collider.gameObject == audiencePlayers[i].avatar.gameObject)
					{
						// lastSelectedPlayer survives a miss, so re-aiming at the same avatar
						// neither swaps the camera nor resends the index. For example, aim at 2,
						// move off (selected -1, last 2), aim back at 2, and only the marker
						// returns.
						if (i != selectedPlayer && i != lastSelectedPlayer)
						{
							multiplayer.actionCamera.SwapTarget(audiencePlayers[i].avatar.nameSign.transform);
							if (multiplayer.isNetwork)
							{
								MsgIndex msgIndex = new MsgIndex
								{
									index = (byte)audiencePlayers[i].index
								};
								NetworkServer.SendToAll(4040, msgIndex);
							}
						}
						correct = true;
						lastSelectedPlayer = selectedPlayer = i;
						canSelectPlayer = true;
						break;
					}
				}
			}
			// A dormant last pick is dropped and the camera returns to the table view, even while
			// the ray still hits that avatar.
			if (lastSelectedPlayer >= 0 && lastSelectedPlayer < audiencePlayers.Length && audiencePlayers[lastSelectedPlayer].IsDormant())
			{
				canSelectPlayer = false;
				multiplayer.ChangeToActionCam(tableTransform);
				lastSelectedPlayer = -1;
			}
			if (!canSelectPlayer)
			{
				selectedPlayer = -1;
				correct = false;
				hasHighlighted = false;
				selectionMarker.transform.position = new Vector3(9999f, 9999f, 9999f);
			}
			else
			{
				selectionMarker.transform.position = audiencePlayers[selectedPlayer].avatar.transform.position;
				if (!hasHighlighted)
				{
					scr_soundhandlerMP.Instance.sndHoverLobby.Play();
					hasHighlighted = true;
				}
			}
			// A release with no valid pick aborts instead of waiting for a pick.
			if (scr_input.GetActionButtonUp(activeController.handIndex))
			{
				if (correct)
				{
					guessingPlayer = audiencePlayers[selectedPlayer];
					wasSelected = true;
				}
				else
				{
					firstStop = true;
				}
				scr_soundhandlerMP.Instance.sndDrumroll.Stop();
				scr_soundhandlerMP.Instance.sndDrumHit.Play();
			}
			yield return null;
		}
		// On abort the card goes back under the machine anchor with an identity local transform,
		// and haveStopped is cleared so the machine can be pressed again.
		if (firstStop)
		{
			if (multiplayer.isNetwork)
			{
				NetworkServer.SendToAll(4030, new MsgFlag());
			}
			haveStopped = false;
			GameObject currentWordCard = multiplayer.GetCurrentWordCard();
			currentWordCard.transform.parent = multiplayer.cardMachineAnchor;
			currentWordCard.transform.localPosition = Vector3.zero;
			currentWordCard.transform.localEulerAngles = Vector3.zero;
			currentWordCard.transform.localScale = Vector3.one;
			for (int i = 0; i < audiencePlayers.Length; i++)
			{
				audiencePlayers[i].avatar.Idle();
			}
			OnAbortGuess();
		}
		else
		{
			// The chosen player gets the camera on its card grab point and the correct animation;
			// everyone else claps.
			OnGuessingOver(true);
			for (int i = 0; i < audiencePlayers.Length; i++)
			{
				if (audiencePlayers[i] == guessingPlayer)
				{
					multiplayer.actionCamera.SwapTarget(audiencePlayers[i].avatar.CardGrabPoint);
					audiencePlayers[i].avatar.GuessCorrect();
				}
				else
				{
					audiencePlayers[i].avatar.Clap();
				}
			}
		}
		// This cleanup runs after both the abort and the pick.
		selectionMarker.transform.position = new Vector3(9999f, 9999f, 9999f);
		scr_inventory.Instance.ShowAllPuppets();
	}

	public override void Dispose()
	{
		// The marker, button and collider are destroyed here before base.Dispose runs.
		UnityEngine.Object.Destroy(selectionMarker.gameObject);
		multiplayer = null;
		if (wordCardButton != null)
		{
			UnityEngine.Object.Destroy(wordCardButton);
		}
		if (wordCardCollider != null)
		{
			UnityEngine.Object.Destroy(wordCardCollider);
		}
		base.Dispose();
	}
}
