/*
 * Keeps the cards sorted by id and lays them out with Layout, either piled with only a small depth
 * step or spread into a column, moving them with iTween when animated. The grip handler is
 * registered in Initialize, so handler and controlHandler are set from then on, and it is removed
 * on destroy. Opening a stack first asks the card handler to close all stacks.
 */
using System.Collections.Generic;
using UnityEngine;

// A pile of name cards in the lobby: gripping while pointing at it fans it open, and gripping a card of an
// open pile hands a copy of that card to the hand (the card stays in the pile, marked as used).
public class scr_nameCardStack : MonoBehaviour
{
    public float pileSpacing = 0.004f;
    public float openSpacing = 0.09f;

    private scr_nameCardHandler handler;
    private scr_controlHandler controlHandler;
    private List<scr_nameCard> cards = new List<scr_nameCard>();
    private bool isOpen;

    public void Initialize(scr_nameCardHandler cardHandler)
    {
        handler = cardHandler;
        controlHandler = FindObjectOfType<scr_controlHandler>();
        controlHandler.onControllerGripped += OnControllerGripped;
    }

    private void OnDestroy()
    {
        if (controlHandler != null)
            controlHandler.onControllerGripped -= OnControllerGripped;
    }

    public void AddCard(scr_nameCard card)
    {
        cards.Add(card);
        card.transform.parent = transform;
        card.transform.localRotation = Quaternion.identity;
        // Sorting after each add keeps the cards in id order whatever order they arrive in; the
        // new card snaps into place without animation.
        cards.Sort((a, b) => a.GetID().CompareTo(b.GetID()));
        Layout(false);
    }

    public void DestroyCard(scr_nameCard card)
    {
        cards.Remove(card);
        Destroy(card.gameObject);
    }

    public bool HaveCardWithID(int id)
    {
        return GetCardWithID(id) != null;
    }

    public scr_nameCard GetCardWithID(int id)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (cards[i].GetID() == id)
                return cards[i];
        }
        return null;
    }

    public void Sort()
    {
        cards.Sort((a, b) => a.GetID().CompareTo(b.GetID()));
        Layout(true);
    }

    public void ForceClose()
    {
        if (!isOpen)
            return;

        isOpen = false;
        handler.PlaySoundEffect(handler.sfxCloseCardStack, 1f, 1f);
        Layout(true);
    }

    public void Hide()
    {
        ForceClose();
        gameObject.SetActive(false);
    }

    private void Open()
    {
        isOpen = true;
        handler.PlaySoundEffect(handler.sfxOpenCardStack, 1f, 1f);
        Layout(true);
    }

    // A pile when closed, a column when open.
    private void Layout(bool animate)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            // Example with default spacing: the third card (i 2) goes to y 0 and z -0.008 when
            // closed, and to y -0.18 and z -0.008 when open.
            Vector3 position = new Vector3(0f, isOpen ? -i * openSpacing : 0f, -i * pileSpacing);

            if (animate)
                iTween.MoveTo(cards[i].gameObject, iTween.Hash("position", position, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutSine));
            else
                cards[i].transform.localPosition = position;
        }
    }

    private void OnControllerGripped(scr_controller controller)
    {
        // Grips are ignored while the stack is hidden or while the card handler's CanExtend is
        // false.
        if (!gameObject.activeInHierarchy || !handler.CanExtend())
            return;

        scr_nameCard card = null;
        // The loop has no break, so if the controller points at more than one card, the last one
        // in id order is chosen.
        for (int i = 0; i < cards.Count; i++)
        {
            if (controller.IsPointingAt(cards[i].gameObject))
                card = cards[i];
        }

        // A grip that misses every card of this stack closes it.
        if (card == null)
        {
            ForceClose();
            return;
        }

        if (!isOpen)
        {
            handler.ForceCloseAllStacks();
            Open();
            return;
        }

        if (card.IsUsed())
            return;

        scr_nameCard clone = card.GetClone();
        card.MarkAsUsed();
        handler.PlayerPickedUpCard(clone, controller);
    }
}
