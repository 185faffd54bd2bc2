/*
 * Animates the lobby's per-slot waiting signs and swaps each one for a player name when that slot
 * joins. Start hides every name, sets each sign bobbing and starts its shaking. PlayerJoined
 * shakes the slot's name, hides its sign and shows the name.
 */
using System;
using UnityEngine;

internal class scr_lobbyUI : MonoBehaviour
{
    public RectTransform[] waitingForPlayer;
    public RectTransform[] playerNames;

    private void Start()
    {
        foreach (RectTransform rectTransform in this.playerNames)
            rectTransform.gameObject.SetActive(false);
        foreach (RectTransform waitingSign in this.waitingForPlayer)
        {
            // The random 0 to 1 s added to the 2 s base delay keeps the signs from shaking
            // together.
            float shakeDelay = UnityEngine.Random.Range(0.0f, 1f);
            iTween.MoveBy(waitingSign.gameObject, iTween.Hash("y", 0.015f, "time", 2f, "easeType", iTween.EaseType.easeInOutSine, "loopType", iTween.LoopType.pingPong));
            iTween.ShakeRotation(waitingSign.gameObject, iTween.Hash("z", 10f, "time", 0.4f, "delay", shakeDelay + 2f, "loopType", iTween.LoopType.pingPong));
        }
    }

    public void PlayerJoined(int index)
    {
        // Only waitingForPlayer's length is checked, so playerNames needs at least as many entries
        // for an index that passes.
        if (index < 0 || index >= this.waitingForPlayer.Length)
            return;
        iTween.ShakeRotation(this.playerNames[index].gameObject, iTween.Hash("z", 20f, "time", 0.2f));
        this.waitingForPlayer[index].gameObject.SetActive(false);
        this.playerNames[index].gameObject.SetActive(true);
    }
}
