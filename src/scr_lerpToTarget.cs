using UnityEngine;

// While active, eases this object towards its target (the player's head) and turns it the same way.
public class scr_lerpToTarget : MonoBehaviour
{
    public Transform target;
    public float speed = 5f;
    public bool active;

    private void LateUpdate()
    {
        if (!active)
            return;

        float t = speed * Time.deltaTime;
        transform.position = Vector3.Lerp(transform.position, target.position, t);
        transform.rotation = Quaternion.Slerp(transform.rotation, target.rotation, t);
    }
}
