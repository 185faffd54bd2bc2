/*
 * Base for client FSM states. It keeps the scr_multiplayerClient with its GameObject and
 * Transform, and forwards Destroy and coroutine calls. Coroutines started by a state run on the
 * client's MonoBehaviour. StopAllCoroutine stops every coroutine on the client, not only this
 * state's.
 */
using System;
using System.Collections;
using UnityEngine;

public class scr_clientState : scr_fsmBaseState
{
    protected scr_multiplayerClient multiplayerClient;
    protected Transform transform;
    protected GameObject gameObject;

    public scr_clientState(scr_multiplayerClient client, int stateID) : base(stateID)
    {
        multiplayerClient = client;
        gameObject        = client.gameObject;
        transform         = gameObject.transform;
    }

    protected void Destroy(UnityEngine.Object obj)
    {
        UnityEngine.Object.Destroy(obj);
    }
    protected void Destroy(UnityEngine.Object obj, float t)
    {
        UnityEngine.Object.Destroy(obj, t);
    }
    protected new void StartCoroutine(IEnumerator routine)
    {
        multiplayerClient.StartCoroutine(routine);
    }
    protected new void StopCoroutine(IEnumerator routine)
    {
        multiplayerClient.StopCoroutine(routine);
    }
    protected void StopAllCoroutine()
    {
        multiplayerClient.StopAllCoroutines();
    }
}
