/*
 * Base of a controller's states: it keeps the controller, the controller's transform and the
 * shared offsets, and passes the state id to scr_fsmBaseState.
 */
using UnityEngine;

public class scr_controllerState : scr_fsmBaseState
{
    protected scr_controller controller;
    protected Transform transform;

    protected Vector3 attachedPosOffset;
    protected Vector3 rotationOffset;
    protected Vector3 preGroundPreviewPos;
    protected Vector3 preGroundPreviewEuler;

    public scr_controllerState(scr_controller theController, int stateID) : base(stateID)
    {
        controller = theController;
        transform = theController.transform;
    }
}
