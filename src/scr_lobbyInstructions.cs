/*
 * Runs the lobby tutorial by showing and hiding panels through
 * scr_instructionsHandler.ShowInstruction as lobby events arrive. Every event method does nothing
 * until ActivateInstructions has run, which shows the create-name panel. Picking up a card shows
 * the delete and place panels, and placing the first player can show the add-bots panel. The
 * have-flags stop a panel from being shown again once its action was done, whether by the action
 * itself or by pressing the panel away in PressedToHide. Reset hides every panel and drops those
 * subscriptions.
 */
using UnityEngine;

public class scr_lobbyInstructions : MonoBehaviour
{
	/* Panels */
	scr_instructionPanel instructionPlacePlayers;
	scr_instructionPanel instructionAddBots;
	scr_instructionPanel instructionDeleteName;
	scr_instructionPanel instructionCreateName;
	scr_instructionPanel instructionChangeMask;

    bool instructionsIsActive = false;
	bool havePlacedNameCard = false;
	bool haveTrashedCard = false;
	bool haveChangedMask = false;
	bool haveRemovedBots = false;

	/// <summary>
	/// Only incremented in this class, so the add-bots panel can show at most once per instance.
	/// </summary>
	int playersPlaced = 0;

    public void ActivateInstructions()
	{
	   this.instructionsIsActive = true; 

       instructionCreateName = scr_instructionsHandler.ShowInstruction(InstructionID.LOBBY_CREATE_NAME, new Vector3(0.1386f,-1.055f,1.4341f), new Vector3(35f,0,0), 1f);
	}

	void OnDestroy()
	{
		// Panels are hidden when this object goes away, and subscriptions are dropped for the
		// panels that were handed to PressedToHide.
		Reset();
	}

	/// <summary>
	/// Hides panels but leaves instructionsIsActive and the have-flags unchanged, so later events
	/// behave as before.
	/// </summary>
	public void Reset()
	{
		if(!instructionsIsActive)
		{
			return;
		}

		if(instructionPlacePlayers != null)
		{
			instructionPlacePlayers.Hide();
			instructionPlacePlayers.onPressedHide -= PressedToHide;
		}

		if(instructionAddBots != null)
		{
			instructionAddBots.Hide();
		}

		if(instructionDeleteName != null)
		{
			instructionDeleteName.Hide();
			instructionDeleteName.onPressedHide -= PressedToHide;
		}

		if(instructionCreateName != null)
		{
			instructionCreateName.Hide();
		}

		if(instructionChangeMask != null)
		{
			instructionChangeMask.Hide();
			instructionChangeMask.onPressedHide -= PressedToHide;
		}
	}

	public void OnCreateNameCardPressed()
	{
		if(!instructionsIsActive)
		{
			return;
		}

		if(instructionAddBots != null)
		{
			instructionAddBots.Hide();
		}

		if(instructionCreateName != null)
		{
			instructionCreateName.Hide();
		}

		if(instructionChangeMask != null)
		{
			instructionChangeMask.Hide();
		}
	}

	public void OnPickedUpCard()
	{
		if(!instructionsIsActive)
		{
			return;
		}

		if(instructionAddBots != null)
		{
			instructionAddBots.Hide();
		}

		if(instructionChangeMask != null)
		{
			instructionChangeMask.Hide();
		}

		// Each panel here is shown only until its action was done once, or until the player
		// pressed it away.
		if(!haveTrashedCard)
		{
            instructionDeleteName = scr_instructionsHandler.ShowInstruction(InstructionID.LOBBY_DELETE, new Vector3(0.093f,-1.491f,1.364f), new Vector3(45f, 0f, 0f));
			instructionDeleteName.onPressedHide += PressedToHide;
		}

		if(!havePlacedNameCard)
		{
            instructionPlacePlayers = scr_instructionsHandler.ShowInstruction(InstructionID.LOBBY_ADD_PLAYERS, new Vector3(0f, -0.439f, 1.914f), new Vector3(-30f, 0f, 0f));
			instructionPlacePlayers.onPressedHide += PressedToHide;
		}
	}

	public void OnNameCardTrashed()
	{
		if(!instructionsIsActive)
		{
			return;
		}

		if(instructionDeleteName != null)
		{
			instructionDeleteName.Hide();
		}

		if(instructionPlacePlayers != null)
		{
			instructionPlacePlayers.Hide();
		}

		haveTrashedCard = true;
	}

	public void OnNameCardDropped()
	{
		if(!instructionsIsActive)
		{
			return;
		}

		if(instructionDeleteName != null)
		{
			instructionDeleteName.Hide();
		}

		if(instructionPlacePlayers != null)
		{
			instructionPlacePlayers.Hide();
		}
	}

	public void OnPlacedNameCard(bool gameAllowsBots)
	{
		if(!instructionsIsActive)
		{
			return;
		}

		// Set before OnNameCardDropped hides the placing panels, so the next pickup no longer
		// shows the place panel.
		havePlacedNameCard = true;

		OnNameCardDropped();

		playersPlaced++;

		// Only the first placement counts, and only when the game allows bots.
		if(playersPlaced == 1 && gameAllowsBots)
		{
            instructionAddBots = scr_instructionsHandler.ShowInstruction(InstructionID.LOBBY_ADD_BOTS, new Vector3(0.0074f, -1.337f, 1.2774f), new Vector3(31f,0,0), 0.5f);
		}
	}

	public void OnHoverOverMask()
	{
		if(!instructionsIsActive)
		{
			return;
		}

		// A mask panel that is still visible is not shown a second time while the pointer keeps
		// hovering.
		if(instructionChangeMask != null && instructionChangeMask.IsActive())
		{
			return;
		}

		if(!haveChangedMask)
		{
			instructionChangeMask = scr_instructionsHandler.ShowInstruction(InstructionID.LOBBY_CHANGE_MASK, new Vector3(0f, -0.2f, 2.26f));
			instructionChangeMask.onPressedHide += PressedToHide;
		}
	}

	public void OnMaskChange()
	{
		if(!instructionsIsActive)
		{
			return;
		}

		haveChangedMask = true;

		if(instructionChangeMask != null)
		{
			instructionChangeMask.Hide();
		}
	}

	void PressedToHide(scr_instructionPanel instruction)
	{
		// Only the three panels that subscribed here are mapped; any other id is ignored.
		switch(instruction.GetID())
		{
			case InstructionID.LOBBY_DELETE:
			{
				haveTrashedCard = true;
				break;
			}
			case InstructionID.LOBBY_ADD_PLAYERS:
			{
				havePlacedNameCard = true;
				break;
			}
			case InstructionID.LOBBY_CHANGE_MASK:
			{
				haveChangedMask = true;
				break;
			}
		}
	}
}
