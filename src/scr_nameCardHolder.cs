/*
 * Mounts a name card on a holder. The first placement destroys the prompt, and replacing a card
 * hands the previous one back to the handler and re-enables its carrier. The new card is
 * reparented and reset to sit 0.01 in front of nameCardParent, and the mesh's second material slot
 * takes the card's color.
 */
using UnityEngine;

public class scr_nameCardHolder : MonoBehaviour
{
    public Transform nameCardParent = null;
    public GameObject namePrompt = null;
    public MeshRenderer nameCardMeshRenderer = null;

    private scr_nameCard currentNameCard = null;
    private scr_nameCardHandler cardHandler = null;

    public void PlaceNameCard(scr_nameCard card)
    {
        if (namePrompt != null)
        {
            Destroy(namePrompt);
        }

        if (currentNameCard != null)
        {
            if (cardHandler == null)
            {
                // The handler is looked up lazily, only the first time a card is replaced.
                cardHandler = FindObjectOfType<scr_nameCardHandler>();
            }

            cardHandler.ReturnCard(currentNameCard);
            currentNameCard.transform.Find("cardCarrier").gameObject.SetActive(true);
        }

        this.currentNameCard = card;
        currentNameCard.transform.parent = nameCardParent;
        currentNameCard.transform.localPosition = new Vector3(0f, 0f, 0.01f);
        currentNameCard.transform.localEulerAngles = Vector3.zero;
        currentNameCard.transform.localScale = Vector3.one;

        if (nameCardMeshRenderer != null)
        { 
            // sharedMaterials returns an array that must be assigned back for the swap to apply;
            // index 1 requires at least two material slots.
            Material[] materials = nameCardMeshRenderer.sharedMaterials;
            materials[1] = currentNameCard.GetColor();
            nameCardMeshRenderer.sharedMaterials = materials;
        }
    }

    public void SetNameCardColor(scr_nameCard card)
    {
        if (nameCardMeshRenderer != null)
        {
            Material[] materials = nameCardMeshRenderer.sharedMaterials;
            materials[1] = card.GetColor();
            nameCardMeshRenderer.sharedMaterials = materials;
        }
    }
}
