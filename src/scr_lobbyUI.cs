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
        foreach (RectTransform componentsInChild in this.waitingForPlayer)
        {
            float time = UnityEngine.Random.Range(0.0f, 1f);
            iTween.MoveBy(componentsInChild.gameObject, iTween.Hash("y", 0.015f, "time", 2f, "easeType", iTween.EaseType.easeInOutSine, "loopType", iTween.LoopType.pingPong));
            iTween.ShakeRotation(componentsInChild.gameObject, iTween.Hash("z", 10f, "time", 0.4f, "delay", time + 2f, "loopType", iTween.LoopType.pingPong));
        }
    }

    public void PlayerJoined(int index)
    {
        if (index < 0 || index >= this.waitingForPlayer.Length)
            return;
        iTween.ShakeRotation(this.playerNames[index].gameObject, iTween.Hash("z", 20f, "time", 0.2f));
        this.waitingForPlayer[index].gameObject.SetActive(false);
        this.playerNames[index].gameObject.SetActive(true);
    }
}
