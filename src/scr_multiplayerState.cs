/*
 * Base for the multiplayer states. It keeps the scr_multiplayer that runs the game and passes
 * coroutine, instantiate, destroy and find calls on to it or to UnityEngine.Object, so a state,
 * which is not a MonoBehaviour, can make them as a component would. Coroutines started here run on
 * the multiplayer object, so they keep running after the state is left unless they are stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_multiplayerState : scr_fsmBaseState
{
    /// <summary>
    /// The states the intermissions lead to, as ids of scr_multiplayer.MultiplayerStates.
    /// </summary>
    public enum MULTIPLAYERSTATES
    {
        /// <summary>
        /// The values are MultiplayerStates ids, so a member can be cast to int and returned from
        /// CheckTransitions.
        /// </summary>
        ACTION = (int)scr_multiplayer.MultiplayerStates.SWITCH_STATE,
        GAMEOVER = (int)scr_multiplayer.MultiplayerStates.GAME_OVER
    }

    protected scr_multiplayer multiplayer;

    protected IList<Vector3> startPositions;
    protected List<Vector3> startRotation;
    protected Vector3 position;
    protected Vector3 skipStartScale;
    protected Vector3 cameraFinalPosition;
    protected Vector3 cameraFinalRotation;
    protected Vector3 ZOOMED_PHOTO_POSITION;
    protected Vector3 NOTIFICATION_SCALE;
    protected Vector3 twitterStartScale;

    public scr_multiplayerState(scr_multiplayer theMultiplayer, int stateID) : base(stateID)
    {
        multiplayer = theMultiplayer;
    }

    protected Coroutine StartCoroutine(IEnumerator routine)
    {
        return multiplayer.StartCoroutine(routine);
    }

    protected void StopCoroutine(IEnumerator routine)
    {
        // Stopping by IEnumerator only stops a routine that was started with that same enumerator
        // object.
        multiplayer.StopCoroutine(routine);
    }

    protected T Instantiate<T>(T original, Vector3 atPosition, Quaternion rotation) where T : Object
    {
        return Object.Instantiate(original, atPosition, rotation);
    }

    protected void Destroy(Object obj)
    {
        Object.Destroy(obj);
    }

    protected void Destroy(Object obj, float t)
    {
        Object.Destroy(obj, t);
    }

    protected T FindObjectOfType<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// Where the player in the given place stands during the intermission.
    /// </summary>
    protected void SetPlayerPosition(int index, out Vector3 playerPosition, out Vector3 playerRotation)
    {
        // index must be a valid position in intermissionPositions.
        Transform point = multiplayer.intermissionPositions[index];
        playerPosition = point.position;
        playerRotation = point.eulerAngles;
    }
}
