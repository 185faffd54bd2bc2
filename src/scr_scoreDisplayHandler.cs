/*
 * Builds the card stack as child objects placed cardSpacing apart upward. They are kept in a list
 * so ClearScore can destroy them, and SetScore rebuilds the stack from an array where true means
 * gold. Show and Hide scale the whole display between zero and the scale it had when first
 * initialized.
 */
using System.Collections.Generic;
using UnityEngine;

//The stack of score cards shown above a player at the intermission: a card a point, a gold card for a gold point.
public class scr_scoreDisplayHandler : MonoBehaviour
{
	public GameObject scoreCard;
	public GameObject scoreCardGold;
	public float cardSpacing = 0.02f;

	private List<GameObject> cards = new List<GameObject>();
	private Vector3 startScale = Vector3.one;
	private bool haveInitialized;

	void Awake()
	{
		Initialize();
	}

	void Initialize()
	{
		// The flag makes the first call record the scale, whether it comes from Awake, Show or
		// Hide, so a later call made while the display is at zero scale can't overwrite it.
		if (haveInitialized)
			return;

		haveInitialized = true;
		startScale = transform.localScale;
	}

	public void Show()
	{
		Initialize();
		iTween.ScaleTo(gameObject, iTween.Hash("scale", startScale, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
	}

	public void Hide()
	{
		Initialize();
		iTween.Stop(gameObject);
		transform.localScale = Vector3.zero;
	}

	public void SetScore(bool[] score)
	{
		ClearScore();

		for (int i = 0; i < score.Length; i++)
			AddCard(score[i]);
	}

	public void AddScore(bool gold)
	{
		GameObject card = AddCard(gold);
		iTween.ScaleFrom(card, iTween.Hash("scale", Vector3.zero, "time", 0.25f, "easetype", iTween.EaseType.easeOutBack));
	}

	public void ClearScore()
	{
		for (int i = 0; i < cards.Count; i++)
		{
			if (cards[i] != null)
				Destroy(cards[i]);
		}

		cards.Clear();
	}

	GameObject AddCard(bool gold)
	{
		GameObject card = Instantiate(gold ? scoreCardGold : scoreCard, transform);
		card.transform.localPosition = new Vector3(0f, cards.Count * cardSpacing, 0f);
		card.transform.localEulerAngles = Vector3.zero;
		cards.Add(card);

		return card;
	}
}
