/*
 * Presents the next hangman word. Enter starts a coroutine that shrinks away the previous card and
 * picks a random word, using a gold word for every fourth word when gold words are on and the last
 * word was not skipped. It then spawns and animates the new card. In network games it sends the
 * category and word IDs to all clients with message 3005. The state moves to HANGMAN_ACT once the
 * sequence ends and, online, ReceivedOkFromClient has been called. Exit loads the word's puppet
 * IDs into the quick inventory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Cyrobex.Multiplayer;

public class scr_mp_state_hangmanWord : scr_multiplayerState
{
    scr_categories categories;
    bool sequenceFinished = false;
    /// <summary>
    /// Kept so Exit can read the word's puppet IDs.
    /// </summary>
    Word pickedWord;
    bool gotNetworkResponse;


    public scr_mp_state_hangmanWord(scr_multiplayer theMultiplayer, int stateID) : base(theMultiplayer, stateID)
    {
        position = new Vector3(0, -0.5f, 4.1f);
        categories = Object.FindObjectOfType<scr_categories>();
    }

    public override void Enter()
    {
        base.Enter();

        // Offline there is no client to answer, so only sequenceFinished gates the transition.
        if (multiplayer.isNetwork == false)
        {
            gotNetworkResponse = true;
        }
        else
        {
            gotNetworkResponse = false;
        }

        sequenceFinished = false;
        StartCoroutine(DoGetNewWordCard());
    }

    IEnumerator DoGetNewWordCard()
    {
        GameObject oldWordCard = multiplayer.GetCurrentWordCard();
        GameObject cardToDestroy = null;
        // The old card only shrinks here and is destroyed at the end of the sequence, about 1.8 s
        // later, after its 0.3 s tween has finished.
        if (oldWordCard != null)
        {
            cardToDestroy = oldWordCard;
            oldWordCard = null;
            iTween.ScaleTo(cardToDestroy, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
        }
        

        // This gives the 1-based number of the upcoming word. For example, 2 normal and 1 gold
        // completed gives 4, which picks gold when the other conditions hold, and 5 picks a normal
        // word.
        int num = multiplayer.GetHangmanWordsCompleted() + multiplayer.GetHangmanGoldWordsCompleted() + 1;
        Word pickedWord = null;
        if (multiplayer.HangmanUseGoldWords() && num % 4 == 0 && multiplayer.GetHangmanSkippedLastWord() == false)  // Set from the items
        {
            pickedWord = categories.GetRandomWordHangman(true);
        }
        else
        {
            pickedWord = categories.GetRandomWordHangman(false);
        }

        // The local variable shadows the field, so it is copied here for Exit.
        this.pickedWord = pickedWord;
        scr_wordCard wordCardObject = GameObject.Instantiate(multiplayer.wordCardsPuppetMaster, position, Quaternion.identity);
        wordCardObject.SetWord(pickedWord, categories.GetCategoryName(pickedWord.GetCategoryID()), false);
        multiplayer.SetCurrentWordCard(wordCardObject);

        iTween.ScaleFrom(wordCardObject.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
        
        yield return new WaitForSeconds(0.8f);

        // The slide lasts 0.8 s, and the tilt starts at 0.5 s and runs 0.3 s, so both end
        // together.
        iTween.MoveTo(wordCardObject.gameObject, iTween.Hash("y", -1.265f, "time", 0.8f, "easetype", iTween.EaseType.easeInSine));
        iTween.RotateTo(wordCardObject.gameObject, iTween.Hash("x", -30f, "delay", 0.5f, "time", 0.3f, "easetype", iTween.EaseType.easeInSine));
        
        wordCardObject.DisableAnimator();

        wordCardObject.GetComponent<scr_wordCardRotate>().enabled = false;


        yield return new WaitForSeconds(1f);

        // Marking the sequence finished lets CheckTransitions move on once the client OK, if
        // needed, has arrived.
        sequenceFinished = true;
        if(cardToDestroy != null)
            Destroy(cardToDestroy);

        //Notify clients to spawn the same card
        if (multiplayer.isNetwork == true)
        {
            // Clients receive only the IDs, which they use to spawn the same card.
            MsgWord message = new MsgWord();
            message.categoryID = pickedWord.GetCategoryID();
            message.wordID = pickedWord.GetWordID();

            NetworkServer.SendToAll(3005, message);
        }
    }

    public override int CheckTransitions()
    {
        if(sequenceFinished == true && gotNetworkResponse == true)
        {
            return (int)scr_multiplayer.MultiplayerStates.HANGMAN_ACT;  //Go to hangman open door
        }

        return base.CheckTransitions();
    }

    public override void Exit()
    {

        // pickedWord is assigned before the coroutine's first yield, so it is set by the time Exit
        // runs.
        scr_inventory.Instance.SetUpQuickInventory(pickedWord.GetPuppetIDs());
        base.Exit();
    }

    /// <summary>
    /// Called when the client confirms the word; it completes the network half of the transition
    /// condition.
    /// </summary>
    public void ReceivedOkFromClient()
    {
        gotNetworkResponse = true;
    }
}
