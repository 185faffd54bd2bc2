/*
 * Runs the scoreboard intermission. StartIntermission hides the icons of unjoined slots and
 * attaches avatar portraits to those of joined ones, matching icons to players by list position.
 * It then starts a coroutine that slides the container in and sorts the players by score, lowest
 * first. Each joined player's icon then rises in turn to a height taken from placementPositions,
 * with tied scores sharing a height. After a finishing sound and a pause, the container slides out
 * and onIntermissionDone is raised.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Cyrobex.Multiplayer;
using System.Collections;
using System.Collections.Generic;

public class scr_intermission : MonoBehaviour 
{
	public Text headline;
	public RectTransform container;
	
	scr_soundhandlerMP soundhandler;

	bool intermissionIsActive = false;
	int activePlayers = 0;
	
	public List<RectTransform> playerIcons = new List<RectTransform>();
	public List<TextMesh> playerScore = new List<TextMesh>();
	/// <summary>
	/// Icon heights, one per placement slot. The lowest-scoring joined player gets the first slot
	/// in use and the highest gets the last.
	/// </summary>
	public int[] placementPositions = new int[5];

	float moveSpeed = 1f;
	
	public event System.Action<scr_intermission> onIntermissionDone;

	void Start()
	{
		soundhandler = FindObjectOfType<scr_soundhandlerMP>();
	}

	public void StartIntermission(List<scr_audiencePlayer> players, bool finalIntermission = false)
	{	
		// DoIntermission sets this flag before its first yield, which StartCoroutine runs at once,
		// so a repeated call is refused right away.
		if(intermissionIsActive)
			return;
		
		activePlayers = 0;
		for(int i = 0; i < players.Count; i++)
		{
			scr_audiencePlayer player = players[i];

			if(player.HaveJoined())
			{				
				activePlayers++;
				// Icons are indexed by the player's position in the list as passed in, before
				// DoIntermission sorts that same list in place.
				RectTransform playerIcon = playerIcons[i];

				if(player.avatar != null)
				{
					GameObject go = Instantiate(player.avatar.scorePortrait, playerIcon, false);
					go.transform.localScale = new Vector3(300f, 300f, 300f);
					go.transform.localPosition = new Vector3(0f, 0f, -18f);
					go.transform.localEulerAngles = new Vector3(0f, -180f, 0f);
				}
			}
			else
			{
				RectTransform playerIcon = playerIcons[i];
				playerIcon.gameObject.SetActive(false);
			}
		}
		
		StartCoroutine(DoIntermission(players));
	}
	
	IEnumerator DoIntermission(List<scr_audiencePlayer> players)
	{
		intermissionIsActive = true;
		
		iTween.ValueTo(gameObject, iTween.Hash("from", -1000, "to", 0, "time", 0.5f, "easetype", iTween.EaseType.easeOutSine, "onupdate", "SetContainerYPosition"));
		
		yield return new WaitForSeconds(0.51f);
		
		// Sorts the caller's list itself, in ascending score order.
		players.Sort(delegate(scr_audiencePlayer p1, scr_audiencePlayer p2) { return (p1.Score.CompareTo(p2.Score)); });
		
		int lowestPosition = -318;
		int highestscore = players[players.Count - 1].Score + 1;
		
		int previousScore = -1;
		
		// Starts one below the first slot in use. With 5 slots and 3 active players it starts at
		// 1, so three different scores land in slots 2, 3 and 4.
		int currentPlacement = placementPositions.Length - activePlayers - 1;

		yield return new WaitForSeconds(0.5f);
		
		for(int i = 0; i < players.Count; i++ )
		{	
			if(!players[i].HaveJoined())
				continue;

			// Scores are kept one higher here. The -1 start of previousScore then differs from the
			// first player's value unless that player's Score is -2, so the first joined player
			// always advances the placement; the score tween below subtracts the one again.
			int score = players[i].Score + 1;
			
			// Equal scores keep the same placement, so tied players rise to the same height.
			if(score != previousScore)
			{				
				currentPlacement++;
			}

			yield return new WaitForSeconds(1.5f);
			
			float position = placementPositions[currentPlacement];
			
			// iTween calls the onupdate method by name on this object, so "UpdatePosition" plus
			// the player's index must spell one of the UpdatePosition methods below.
			iTween.ValueTo(gameObject, iTween.Hash("from", lowestPosition, "to", position, "time", moveSpeed, "easetype", iTween.EaseType.easeInOutBack, "onupdate", "UpdatePosition" + players[i].index));
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", score - 1, "time", moveSpeed, "onupdate", "UpdateScore" + players[i].index));
			
			previousScore = score;
		}
		
		yield return new WaitForSeconds(moveSpeed);
		
		soundhandler.IntermissionFinish();
		
		yield return new WaitForSeconds(3.5f);
		
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1000, "time", 0.3f, "easetype", iTween.EaseType.easeInSine, "onupdate", "SetContainerYPosition"));
		yield return new WaitForSeconds(0.4f);
		
		intermissionIsActive = false;
		
		if(onIntermissionDone != null)
		{
			onIntermissionDone(this);
		}
	}

	/// <summary>
	/// Each named position callback maps to a fixed icon slot from 0 to 4.
	/// </summary>
	void UpdatePositionONE(float value)
	{
		SetPlayerYPosition(0, value);
	}

	void UpdateScoreONE(int value)
	{
	}
	
	void UpdatePositionTWO(float value)
	{
		SetPlayerYPosition(1, value);
	}
	
	void UpdateScoreTWO(int value)
	{
	}

	void UpdatePositionTHREE(float value)
	{
		SetPlayerYPosition(2, value);
	}
	
	void UpdateScoreTHREE(int value)
	{
	}

	void UpdatePositionFOUR(float value)
	{
		SetPlayerYPosition(3, value);
	}
	
	void UpdateScoreFOUR(int value)
	{
	}

	void UpdatePositionFIVE(float value)
	{
		SetPlayerYPosition(4, value);
	}
	
	void UpdateScoreFIVE(int value)
	{
	}

	void SetPlayerYPosition(int i, float to)
	{
		Vector3 pos = playerIcons[i].anchoredPosition;
		pos.y = to;
		
		playerIcons[i].anchoredPosition = pos;
	}
	
	void SetContainerYPosition(float to)
	{
		Vector3 pos = container.anchoredPosition;
		pos.y = to;
		
		container.anchoredPosition = pos;
	}
}
