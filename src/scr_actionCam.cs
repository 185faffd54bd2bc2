using UnityEngine;

// The camera that turns to whoever is in the action: a guessing player, the one who got the point.
public class scr_actionCam : MonoBehaviour
{
    public float turnSpeed = 4f;

    private Transform target;

    public void SwapTarget(Transform newTarget)
    {
        target = newTarget;
        gameObject.SetActive(true);
    }

    public void DisableActionCamera()
    {
        target = null;
        gameObject.SetActive(false);
    }

    private void LateUpdate()
    {
        if (target == null)
            return;

        Vector3 toTarget = target.position - transform.position;
        if (toTarget != Vector3.zero)
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(toTarget), turnSpeed * Time.deltaTime);
    }
}
