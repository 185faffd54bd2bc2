using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

namespace Cyrobex.Multiplayer
{
	/// <summary>
	/// A seat on the sofa. A guesser joins it with a name card (a player's or a bot's), gets an avatar of the card's mask,
	/// and keeps the score the game gives: one card a point, true for a gold card.
	/// </summary>
	public class scr_audiencePlayer : MonoBehaviour
	{
		//Index of the seat, 1 is the first guesser.
		public int index;

		//Rewired action that a guesser's gamepad buzzes with.
		public string buzzAction = "Buzz";

		//The avatar on the seat, none while nobody has joined it.
		public scr_animatedAvatar avatar { get; private set; }

		public event Action<scr_audiencePlayer> onBuzzes;

		private scr_multiplayer multiplayer;
		private scr_nameCard nameCard;
		private Transform lookAtTarget;

		/// <summary>
		/// One entry per card given, true for a gold card. Score is its count and ScoreGold its
		/// true entries, so ScoreGold never exceeds Score.
		/// </summary>
		private List<bool> score = new List<bool>();
		private List<bool> previousRoundsScore = new List<bool>();

		private int maskIndex = -1;
		private bool haveJoined;
		private bool isBot;
		private bool isPuppetMaster;

		public int Score { get { return score.Count; } }

		public int ScoreGold
		{
			get
			{
				int gold = 0;
				for (int i = 0; i < score.Count; i++)
				{
					if (score[i])
						gold++;
				}
				return gold;
			}
		}

		void Start()
		{
			multiplayer = FindObjectOfType<scr_multiplayer>();

			// Without a scr_multiplayer in the scene nothing refreshes previousRoundsScore, so it
			// stays empty.
			if (multiplayer != null)
				multiplayer.onNewRound += OnNewRound;
		}

		void OnDestroy()
		{
			if (multiplayer != null)
				multiplayer.onNewRound -= OnNewRound;
		}

		void Update()
		{
			// Only a joined human guesser buzzes from a gamepad; bots and the puppet master never
			// do.
			if (!haveJoined || isBot || isPuppetMaster)
				return;

			// The seat index is used as the Rewired player id, so seat 1 reads Rewired player 1.
			if (ReInput.players.GetPlayer(index).GetButtonDown(buzzAction))
			{
				if (onBuzzes != null)
					onBuzzes(this);
			}
		}

		void LateUpdate()
		{
			// LateUpdate runs after every Update of the frame, so the avatar aims at where the
			// target has moved to this frame.
			if (lookAtTarget != null && avatar != null && avatar.lookAtPoint != null)
				avatar.lookAtPoint.LookAt(lookAtTarget);
		}

		//The scores shown at an intermission are the ones given since the previous one.
		void OnNewRound()
		{
			// The bools are copied, so cards added to score later don't show in the previous
			// rounds' list.
			previousRoundsScore.Clear();
			previousRoundsScore.AddRange(score);
		}

		/// <summary>
		/// Seats the owner of a name card here: the avatar of the card's mask (a bot's avatar for a bot's card)
		/// sits down on the seat. Called again, after a change of mask, it changes the avatar.
		/// </summary>
		public void SetUpPlayer(scr_nameCard card)
		{
			// This may run before Start, and CreateAvatar needs the multiplayer for its character
			// lists.
			if (multiplayer == null)
				multiplayer = FindObjectOfType<scr_multiplayer>();

			nameCard = card;
			// Must be set before CreateAvatar, which picks the bot or the player characters by it.
			isBot = card.IsBot();

			CreateAvatar(card.GetLastUsedMask());

			if (avatar != null)
				avatar.SetNameSignColor(card);

			// The seat counts as joined even when the avatar failed to load.
			haveJoined = true;
		}

		/// <summary>
		/// Empties the seat.
		/// </summary>
		public void ClearPlayer()
		{
			if (avatar != null)
				Destroy(avatar.gameObject);

			// The score is kept. Only the card, the avatar and the seat's role go.
			avatar = null;
			nameCard = null;
			maskIndex = -1;
			isBot = false;
			isPuppetMaster = false;
			haveJoined = false;
			lookAtTarget = null;
		}

		void CreateAvatar(int mask)
		{
			if (avatar != null)
				Destroy(avatar.gameObject);

			avatar = null;

			List<scr_animatedAvatar> characters = isBot ? multiplayer.botCharacters : multiplayer.characters;
			// A mask outside the list or with no prefab leaves the seat without an avatar, and
			// maskIndex keeps its old value.
			if (mask < 0 || mask >= characters.Count || characters[mask] == null)
			{
				Debug.LogError("Failed to load avatar with index: " + mask);
				return;
			}

			avatar = Instantiate(characters[mask]);
			maskIndex = mask;
			SetToSofaLocation();
		}

		public void SetToSofaLocation()
		{
			if (avatar == null)
				return;

			avatar.transform.parent = transform;
			avatar.transform.localPosition = Vector3.zero;
			avatar.transform.localEulerAngles = Vector3.zero;
		}

		public void SetLookAtTarget(Transform target)
		{
			lookAtTarget = target;
		}

		public void IncreaseScore(bool gold, bool dedicatedPuppetMaster)
		{
			//With a dedicated puppet master the guesser is given the puppet master's card too, by a second call.
			score.Add(gold);
		}

		public bool[] GetRawScore()
		{
			return score.ToArray();
		}

		public bool[] GetPreviousRoundsScore()
		{
			return previousRoundsScore.ToArray();
		}

		public int GetPreviousRoundsScoreIndex()
		{
			// -1 while no round has been stored.
			return previousRoundsScore.Count - 1;
		}

		public bool IsPuppetMaster()
		{
			return isPuppetMaster;
		}

		public void MakePuppetMaster()
		{
			isPuppetMaster = true;
			// The puppet master stops looking at the target, and it does not buzz.
			lookAtTarget = null;
		}

		public void MakeToAudience()
		{
			isPuppetMaster = false;
		}

		public bool IsBot()
		{
			return isBot;
		}

		public bool HaveJoined()
		{
			return haveJoined;
		}

		//A seat whose guesser has left.
		public bool IsDormant()
		{
			return !haveJoined;
		}

		public string GetPlayerName()
		{
			if (nameCard == null)
				return string.Empty;

			return nameCard.GetPlayerName();
		}

		public Material GetPlayerColor()
		{
			if (nameCard == null)
				return null;

			return nameCard.GetColor();
		}

		public int GetMaskIndex()
		{
			return maskIndex;
		}

		//Seat on the couch, 0 is the first seat.
		public int GetCouchIndex()
		{
			// Seat index 1 gives couch index 0.
			return index - 1;
		}

		public Transform CreateCopyOfNameCard()
		{
			// Only for a joined seat. nameCard is null on an empty one.
			return nameCard.GetClone().transform;
		}

		//The stage takes on the mask of the puppet master.
		public void ChangeMaskStage()
		{
			scr_dressingLocker dressingLocker = FindObjectOfType<scr_dressingLocker>();
			if (dressingLocker != null)
				dressingLocker.ChangeTheaterOnly(maskIndex);
		}

		public int GetNameCardRoundsPlayed()
		{
			return nameCard.GetTimesPlayed();
		}

		public void IncreaseNameCardRoundsPlayed()
		{
			nameCard.IncreasePlayTimes();
		}

		public bool HaveShownGoldCardInstructions()
		{
			return nameCard.HavePickedGold();
		}

		public void FlagInstructionGoldCard()
		{
			nameCard.FlagGoldCardPicked();
		}
	}
}
