/*
 * Holds a setter that moves boxContainer's anchored y to a given value and keeps its x.
 */
using UnityEngine;
using UnityEngine.UI;
using Cyrobex.Multiplayer;

public class scr_intermissionIntro : MonoBehaviour 
{
	public RectTransform boxContainer;

	void UpdateYPosition(float to)
	{
		Vector3 pos = boxContainer.anchoredPosition;
		pos.y = to;
		
		boxContainer.anchoredPosition = pos;
	}
}
