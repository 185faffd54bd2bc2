using UnityEngine;

// The networked copy of a word card for the phones (beside its scr_networkedFollow_nst): on the host it takes
// the size of its card as the card pops in and out.
[RequireComponent(typeof(scr_networkedFollow_nst))]
public class scr_networkWordCard : MonoBehaviour
{
	private Transform card;

	public void SetUp(Transform wordCard)
	{
		card = wordCard;
	}

	private void LateUpdate()
	{
		if (card == null)
			return;

		transform.localScale = card.lossyScale;
	}
}
