/*
 * Each frame, after all updates, turns this object to face the main camera.
 */
using UnityEngine;

public class lookAt : MonoBehaviour {

    Transform lookAtTarget = null;

    void Start()
    {
        lookAtTarget = Camera.main.transform;
    }

    private void LateUpdate()
    {
        transform.LookAt(lookAtTarget);
    }
}
