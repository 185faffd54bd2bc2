using UnityEngine;
using UnityEngine.Networking;
using Cyrobex.Multiplayer;
using System.Collections.Generic;
using System;

/// <summary>
/// Tracks the audience sorted by index, the puppet master, and dormant players who still count in
/// the score queries.
/// </summary>
public class scr_players : MonoBehaviour {

	private List<scr_audiencePlayer> players;
	private List<scr_audiencePlayer> dormant;
	private List<scr_networkPlayer> networkPlayers;

	private scr_audiencePlayer puppetMaster;
	private scr_playerAnimations animationHandler;
	private int numberOfActivePlayers;

	private bool haveInitialized;
	private bool isDedicatedPuppetMaster;
	private bool isNetworkGame;


	// delegates
	public Action<scr_audiencePlayer, scr_audiencePlayer> onSwitchPuppetMaster;

	//comparisons
	private static Comparison<scr_audiencePlayer> compareByIndex = (p1, p2) => { return p1.index.CompareTo(p2.index); };


	// Use this for initialization
	void Start () {
		//Grab all the players that have been placed in the scene
		scr_audiencePlayer[] allPlayers = GameObject.FindObjectsOfType<scr_audiencePlayer>();
		players = new List<scr_audiencePlayer>();
		// AddPlayer later appends without re-sorting, so late arrivals go to the end whatever
		// their index. Turn order in GetNextActivePlayer follows list order.
		players.AddRange(allPlayers);

		animationHandler = GameObject.FindObjectOfType<scr_playerAnimations>();

		//Sort the audience
		players.Sort(compareByIndex);

		//Set puppetmaster to the first player, since it might get changed later by the game logic
		if(players.Count > 0)
		{
			// The lowest index is the default; Initialize replaces it with any joined player who
			// reports IsPuppetMaster.
			puppetMaster = players[0];
		}

		// Setup all the audience that is not participating in the audience
		dormant = new List<scr_audiencePlayer>(0);


		scr_multiplayer multiplayer = FindObjectOfType<scr_multiplayer>();
		if(multiplayer != null)
		{
			// Without a scr_multiplayer in the scene this stays false and SendPuppetMaster sends
			// nothing.
			isNetworkGame = multiplayer.isNetwork;
		}

	}


	public void Initialize(bool dedicatedPuppetMaster)
	{
		// Runs only once, so numberOfActivePlayers reflects joins at this moment and is never
		// updated by AddPlayer or RemovePlayer.
		if(haveInitialized)
		{
			return;
		}

		isDedicatedPuppetMaster = dedicatedPuppetMaster;

		for(int i = 0; i < players.Count; i++)
		{
			if(players[i].HaveJoined())
			{
				if(players[i].IsPuppetMaster())
				{
					// If several joined players report IsPuppetMaster, the last one in list order
					// wins.
					puppetMaster = players[i];
				}

				numberOfActivePlayers++;
			}
		}

		haveInitialized = true;

		SendPuppetMaster();
	}


	void SendPuppetMaster()
	{
		if(isNetworkGame)
		{
			MsgIndex msg = new MsgIndex();
			// In network games puppetMaster must be set here. Only indexes 0 to 255 survive the
			// byte cast.
			msg.index = (byte)puppetMaster.index;
			// Message type 1010 carries a MsgIndex; receivers must read the same message type.
			NetworkServer.SendToAll(1010, msg);
		}
	}

	/// <summary>
	/// Adds a player to the Audience.  Audience are diposed of durring game logic.
	/// </summary>
	/// <param name="player">Player.</param>
	public void AddPlayer(scr_audiencePlayer player)
	{
		//Double check that there aren't any duplicates
		if(!players.Contains(player))
		{
			//Add the player so they have been counted
			players.Add(player);
			
			animationHandler.AddPlayer(player);
			
			//They may be returning from the dorments in which case we'll want to remove them from here.
			for(int i = 0; i < dormant.Count; i++)
			{
				// Dormant entries are matched by index, not by reference, so a new object for the
				// same seat still clears the old entry.
				if(dormant[i].index == player.index)
				{
					dormant.RemoveAt(i);
					break;
				}
			}
		}
	}


	public void RemovePlayer(scr_audiencePlayer player, bool addToDormant)
	{
		players.Remove(player);

		animationHandler.RemovePlayer(player);

		// Dormant players keep counting in the leader and top-four queries after leaving the
		// active list.
		if(addToDormant)
		{
			dormant.Add(player);
		}
	}


	/// <summary>
	/// In dedicated mode this always prefers player 1, otherwise the first joined human after it.
	/// Otherwise it takes the next joined human after the current master, wrapping around. It can
	/// return null.
	/// </summary>
	public scr_audiencePlayer GetNextPuppetMaster()
	{
		//Since we don't have a master we need to designate one.
		//We'll generally designate the second player(first audience player) as the first puppetmaster
		//The designated player is actually index 1.
		if(puppetMaster == null || isDedicatedPuppetMaster)
		{
			scr_audiencePlayer p = GetPlayer(1);
			if(p == null || !p.HaveJoined()) //but just incase we'll find a new one, probably from the return of the dormants
			{
				//This will get the first player, starting from x>0 so, either Audience or the dormants.
				p = GetNextActivePlayer(1, false);
			}

			return p;
		}
		else
		{
			//Will iterate through the list so we can grab the next player. we'll wrap to handle dedicated puppetmasters
			return GetNextActivePlayer(puppetMaster.index, true);
		}
	}

	public void ChangePuppetMaster()
	{
		//Since we don't have a puppetMaster we need to make sure we get one.
		if(puppetMaster == null)
		{
			scr_audiencePlayer pMaster = null;

			pMaster = GetPlayer(1);
			if(pMaster == null || !pMaster.HaveJoined()) //but just incase we'll find a new one, probably from the return of the dormants
			{
				//This will get the first player, starting from x>0 so, either Audience or the dormants.
				pMaster = GetNextActivePlayer(1, false);
			}

			//Make the player a puppetmaster
			pMaster.MakePuppetMaster();

			//cache the player
			puppetMaster = pMaster;
		}
		else
		{
			//We have an active player so we'll iterate through.
			//We don't need to return a value if we have dedicated the puppetmaster role to a specific player.
			//Will iterate through the list so we can grab the next player. we'll wrap to handle dedicated puppetmasters
			scr_audiencePlayer pMaster = null;


			//Identify if we need to wrap the selection to the first player
			if(isDedicatedPuppetMaster)
			{
				pMaster = GetPlayer(1);
				// GetPlayer already returns only joined players, so a null check is enough here.
				if(pMaster == null) //Player 1 has not joined, so we'll find the master the same way as GetNextPuppetMaster does.
				{
					pMaster = GetNextActivePlayer(1, false);
				}
			}
			else
			{
				pMaster = GetNextActivePlayer(puppetMaster.index, true);
			}

			//Check if we have moved the puppet master so we don't need to reinitialize a puppetmaster over and over
			if(pMaster != puppetMaster)
			{
				//Change the Master to an Audience member.
				puppetMaster.MakeToAudience();

				//Make the player a puppetmaster
				pMaster.MakePuppetMaster();
			}

			//cache the player
			puppetMaster = pMaster;

		}

		// Broadcasts after every call, even when the master did not change.
		SendPuppetMaster();
	}



	/// <summary>
	/// Matches the index field and returns only joined players; it returns null otherwise.
	/// </summary>
	public scr_audiencePlayer GetPlayer(int index)
	{
		for(int i = 0; i < players.Count; i++)
		{
			if(players[i].HaveJoined() && players[i].index == index)
			{
				return players[i];
			}
		}

		return null;
	}


	public scr_audiencePlayer[] GetAudiencePlayers()
	{
		List<scr_audiencePlayer> viewers = new List<scr_audiencePlayer>();
		for(int i = 0; i < players.Count; i++)
		{
			if(players[i].HaveJoined() && !players[i].IsPuppetMaster())
			{
				viewers.Add(players[i]);
			}
		}

		return viewers.ToArray();
	}


	public scr_audiencePlayer[] GetAllActivePlayers()
	{
		List<scr_audiencePlayer> viewers = new List<scr_audiencePlayer>();
		for(int i = 0; i < players.Count; i++)
		{
			if(players[i].HaveJoined())
			{
				viewers.Add(players[i]);
			}
		}
		
		return viewers.ToArray();
	}

	public scr_audiencePlayer[] GetAllBots()
	{
		List<scr_audiencePlayer> viewers = new List<scr_audiencePlayer>();
		for(int i = 0; i < players.Count; i++)
		{
			if(players[i].IsBot())
			{
				viewers.Add(players[i]);
			}
		}
		
		return viewers.ToArray();
	}

    public scr_audiencePlayer[] GetAllPlayers()
    {
        return players.ToArray();
    }

	public scr_audiencePlayer GetPuppetMaster()
	{
		if(puppetMaster == null)
		{
			scr_audiencePlayer p = GetPlayer(1);
			if(p != null && p.IsPuppetMaster())
			{
				return p;
			}
		}

		return puppetMaster;
	}
	
	public scr_audiencePlayer GetLeadingPlayer()
	{
		// -9999 lets any joined player beat the starting value. Ties on both scores keep the
		// player found first.
		int score = -9999;
		int scoreGold = 0;
		int index = -1;
		bool inDormants = false;
		
		for(int i = 0; i < players.Count; i++)
		{
			if(players[i].HaveJoined())
			{
				if(players[i].Score > score || (players[i].Score == score && players[i].ScoreGold > scoreGold))
				{
					index = i;
					scoreGold = players[i].ScoreGold;
					score = players[i].Score;
				}
			}
		}

		//Double check the dormants
		for(int i = 0; i < dormant.Count; i++)
		{
			// Dormants are not filtered by HaveJoined, and they must beat the best score strictly.
			// index then refers to the dormant list, which inDormants records.
			if(dormant[i].Score > score || (dormant[i].Score == score && dormant[i].ScoreGold > scoreGold))
			{
				index = i;
				scoreGold = dormant[i].ScoreGold;
				score = dormant[i].Score;
				inDormants = true;
			}
		}

		if(!inDormants)
		{
			return players[index];
		}
		else
		{
			return dormant[index];
		}
	}
	
	/// <summary>
	/// The first pass finds the best Score, then ScoreGold. The second pass collects every exact
	/// tie, including dormants, which are never excluded as puppet master.
	/// </summary>
	public scr_audiencePlayer[] GetLeadingPlayers(bool excludePuppetMaster)
	{
		List<scr_audiencePlayer> leadingPlayers = new List<scr_audiencePlayer>();
		
		int leadingScore = 0;
		int leadingScoreGold = 0;
		
		for(int i = 0; i < players.Count; i++)
		{
			if(!players[i].HaveJoined())
			{
				continue;
			}

			if(excludePuppetMaster && players[i].IsPuppetMaster())
			{
				continue;
			}
			
			if(players[i].Score > leadingScore || (players[i].Score == leadingScore && players[i].ScoreGold > leadingScoreGold))
			{
				leadingScore = players[i].Score;
				leadingScoreGold = players[i].ScoreGold;
			}
		}

		//Check the dormants too
		for(int i = 0; i < dormant.Count; i++)
		{
			if(dormant[i].Score > leadingScore || (dormant[i].Score == leadingScore && dormant[i].ScoreGold > leadingScoreGold))
			{
				leadingScore = dormant[i].Score;
				leadingScoreGold = dormant[i].ScoreGold;
			}
		}
		
		//Now grab all the players who meet the high score critiera
		for(int i = 0; i < players.Count; i++)
		{
			if(players[i].HaveJoined() && !(excludePuppetMaster && players[i].IsPuppetMaster()) && players[i].Score == leadingScore && players[i].ScoreGold == leadingScoreGold)
			{
				leadingPlayers.Add(players[i]);
			}
		}

		//Dormants too
		for(int i = 0; i < dormant.Count; i++)
		{
			if(dormant[i].Score == leadingScore && dormant[i].ScoreGold == leadingScoreGold)
			{
				leadingPlayers.Add(dormant[i]);
			}
		}
		
		return leadingPlayers.ToArray();
	}
	
	/// <summary>
	/// An insertion sort, highest first. The &gt;= places a later player ahead of an equal one:
	/// scores A=5, B=7, C=7 give [C, B, A]. Dormants are merged after the active players, then the
	/// list is cut to four.
	/// </summary>
	public scr_audiencePlayer[] GetTheTopFourPlayers(bool excludePuppetMaster)
	{
		List<scr_audiencePlayer> topfour = new List<scr_audiencePlayer>();
		for(int i = 0; i < players.Count; i++)
		{
			//Don't worry about players that aren't in the game
			if(!players[i].HaveJoined() || (excludePuppetMaster && players[i].IsPuppetMaster()))
			{
				continue;
			}

			//If this is our first player we don't need to worry about checking our list
			if(topfour.Count == 0)
			{
				topfour.Add(players[i]);
			}
			else
			{
				bool added = false;

				for(int j = 0; j < topfour.Count; j++)
				{
					if(players[i].Score > topfour[j].Score || (players[i].Score == topfour[j].Score && players[i].ScoreGold >= topfour[j].ScoreGold))
					{
                        //We found a score that is lower or equal, so this player goes ahead of it.
                        topfour.Insert(j, players[i]);
						added = true;
						break;
					}
				}

				//if we didn't find any scores that are higher then this player, then they will go to the end of the list.
				if(!added)
				{
					topfour.Add(players[i]);
				}
			}
		}

		//Double check the dormants
		for(int i = 0; i < dormant.Count; i++)
		{
			//If this is our first player we don't need to worry about checking our list
			if(topfour.Count == 0)
			{
				topfour.Add(dormant[i]);
			}
			else
			{
				bool added = false;

				for(int j = 0; j < topfour.Count; j++)
				{
					if(dormant[i].Score > topfour[j].Score || (dormant[i].Score == topfour[j].Score && dormant[i].ScoreGold >= topfour[j].ScoreGold))
					{
						//We found a score that is lower or equal, so this player goes ahead of it.
						topfour.Insert(j, dormant[i]);
						added = true;
						break;
					}
				}

				//if we didn't find any scores that are higher then this player, then they will go to the end of the list.
				if(!added)
				{
					topfour.Add(dormant[i]);
				}
			}
		}

		//Remove all the players above 4 index, (5th place).
		if(topfour.Count > 4)
		{
			topfour.RemoveRange(4, topfour.Count - 4);
		}

		//Cast the list as an array
		return topfour.ToArray();
	}
	
	/// <summary>
	/// Everyone joined who is below the leader on Score, then ScoreGold; dormants are ignored. If
	/// every player has 0 and 0, the result is empty.
	/// </summary>
	public scr_audiencePlayer[] GetLosingPlayers()
	{
		List<scr_audiencePlayer> losingPlayers = new List<scr_audiencePlayer>();
		
		int leadingScore = 0;
		int leadingScoreGold = 0;
		
		for(int i = 0; i < players.Count; i++)
		{
			if(!players[i].HaveJoined())
			{
				continue;
			}
			
			if(players[i].Score>leadingScore || (players[i].Score==leadingScore && players[i].ScoreGold > leadingScoreGold))
			{
				leadingScore = players[i].Score;
				leadingScoreGold = players[i].ScoreGold;
			}
		}
		
		//Now grab all the players who meet the losing critiera
		for(int i = 0; i < players.Count; i++)
		{
			if(players[i].HaveJoined())
			{
				if(players[i].Score<leadingScore || (players[i].Score==leadingScore && players[i].ScoreGold < leadingScoreGold))
				{
					losingPlayers.Add(players[i]);
				}
			}
		}
		
		return losingPlayers.ToArray();
	}


	/// <summary>
	/// Gets the next active player.
	/// </summary>
	/// <returns>The next active player will return null if no one after the current player in the instances list are active.</returns>
	/// <param name="playerIndex">Player index.</param>
	public scr_audiencePlayer GetNextActivePlayer(int playerIndex, bool shouldWrap)
	{
		// When playerIndex is not in the list, the search starts from the first position.
		int index = 0;

		for(int i = 0; i < players.Count; i++)
		{
			if(players[i].index == playerIndex)
			{
				index = i+1;
				break;
			}
		}


		// When the current player is last, wrapping restarts at 0; without wrap there is no next
		// player.
		if(index == players.Count)
		{
			if(shouldWrap)
			{
				index = 0; //Go to the first player which should be zero or we'll wrap to the second player
			}
			else
			{
				return null;
			}
		}    


		//Iterate through the players
		bool hasHitIndex = false;
		for(int i = index; i < players.Count; i++)
		{
			//Skip our current player until we have wrapped around
			if(players[i].index == playerIndex && !hasHitIndex)
			{
				continue;
			}

			// Bots are never chosen.
			if(players[i].HaveJoined() && !players[i].IsBot())
			{
				return players[i];
			}

			if(!hasHitIndex && i == players.Count-1 && shouldWrap)
			{
				//Wrap around to the top so we'll get the first person
				i = -1;
				hasHitIndex = true;
			}
		}

		return null;
	}

	public int[] GetIndexOfBotPlayers()
	{
		List<int> indexes = new List<int>();
		for(int i = 0; i < players.Count; i++)
		{
			if(players[i].HaveJoined() && players[i].IsBot())
			{
				// The values are one less than the player index; a bot with index 3 is reported as
				// 2.
				indexes.Add(players[i].index-1);
			}
		}

		return indexes.ToArray();
	}

    /// <summary>
    /// Joined local players are searched first, then network players; returns an empty string when
    /// neither matches.
    /// </summary>
    public string GetName(int index)
    {
		for(int i = 0; i < players.Count; i++)
        {
            if(players[i].HaveJoined() && players[i].index == index)
            {
                return players[i].GetPlayerName();
            }
        }

		if(networkPlayers == null)
		{
			return string.Empty;
		}

		for(int i = 0; i < networkPlayers.Count; i++)
		{
			if(networkPlayers[i].HaveJoined() && networkPlayers[i].GetPlayerIndex() == index)
			{
				return networkPlayers[i].GetName();
			}
		}

        return string.Empty;
    }

    /// <summary>
    /// The same lookup order as GetName; returns null when no player matches.
    /// </summary>
    public Material GetColor(int index)
    {
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].HaveJoined() && players[i].index == index)
            {
                return players[i].GetPlayerColor();
            }
        }

		if(networkPlayers == null)
		{
			return null;
		}

		for(int i = 0; i < networkPlayers.Count; i++)
		{
			if(networkPlayers[i].HaveJoined() && networkPlayers[i].GetPlayerIndex() == index)
			{
				return networkPlayers[i].GetColor();
			}
		}

        return null;
    }

	public int GetNumberOfActivePlayers()
	{
		return numberOfActivePlayers;
	}

	/// <summary>
	/// animationHandler is found once at Start, so a scr_playerAnimations must be in the scene by
	/// then.
	/// </summary>
	public void PlaySad(float delay = 0.0f)
	{
		animationHandler.SetSad(delay);
	}

	public void PlaySad(int exclude, float delay = 0.0f)
	{
		animationHandler.SetSad(exclude, delay);
	}
	
	public void PlayApplause(float delay = 0.0f)
	{
		animationHandler.SetApplause(delay);
	}

	public void PlayApplause(int exclude, float delay = 0.0f)
	{
		animationHandler.SetApplause(exclude, delay);
	}

	public void PlayAnticipation(float delay = 0.0f)
	{
		animationHandler.SetAnticipation(delay);
	}

	public void PlayAnticipation(int exclude, float delay = 0.0f)
	{
		animationHandler.SetAnticipation(exclude, delay);
	}

	/// <summary>
	/// Unlike the other Play methods, delay has no default here.
	/// </summary>
	public void PlayMakeReadyToGuess(float delay)
	{
		animationHandler.SetMakeReadyToGuess(delay);
	}

	public void PlayMakeReadyToGuess(int exclude, float delay)
	{
		animationHandler.SetMakeReadyToGuess(exclude, delay);
	}

	public void PlayIdle(float delay = 0.0f)
	{
		animationHandler.SetIdle(delay);
	}

	public void PlayIdle(int exclude, float delay = 0.0f)
	{
		animationHandler.SetIdle(exclude, delay);
	}

	public void SetLookAtTarget(Transform target)
	{
		animationHandler.SetLookAtTarget(target);
	}

	public void SetLookAtTarget(int exclude, Transform target)
	{
		// The handler takes target first, so the arguments are swapped here.
		animationHandler.SetLookAtTarget(target, exclude);
	}



	/// <summary>
	/// The list is created on first use. Null entries and players already in the list are skipped.
	/// </summary>
	public void AddNetworkPlayers(scr_networkPlayer[] addPlayers)
	{
		if(networkPlayers == null)
		{
			networkPlayers = new List<scr_networkPlayer>();
		}

		for(int i = 0; i < addPlayers.Length; i++)
		{
			if(addPlayers[i] == null)
			{
				continue;
			}

			if(!networkPlayers.Contains(addPlayers[i]))
			{
				networkPlayers.Add(addPlayers[i]);
			}
		}
	}


	public scr_networkPlayer GetNetworkPlayer(int playerIndex)
	{
		if(networkPlayers == null)
		{
			return null;
		}

		for(int i = 0; i < networkPlayers.Count; i++)
		{
			if(networkPlayers[i].GetPlayerIndex() == playerIndex)
			{
				return networkPlayers[i];
			}
		}

		return null;
	}

	public scr_networkPlayer[] GetNetworkPlayers()
	{
		if(networkPlayers == null)
		{
			// Returns null rather than an empty array until AddNetworkPlayers has been called.
			return null;
		}

		return networkPlayers.ToArray();
	}

	public int GetNumberOfNetworkPlayers()
	{
		if(networkPlayers == null)
		{
			return 0;
		}

		return networkPlayers.Count;
	}
}
