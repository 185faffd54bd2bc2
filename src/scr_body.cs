/*
 * Makes a body trail its parent each LateUpdate, easing toward the parent's local position plus an
 * offset and toward a damped share of the parent's rotation.
 */
using UnityEngine;
using UnityEngine.Networking;

public partial class scr_body : MonoBehaviour {

    private Transform transform;

    public Transform parent;
    public float speed;
    public bool doRotation;

    public scr_body()
    {
        bodyOffset = new Vector3(0, 0, 0);
        doRotation = true;
    }

	// Use this for initialization
	void Start () {
        transform = GetComponent<Transform>();
	}
	
	// Update is called once per frame
	void LateUpdate () {
        transform.localPosition = Vector3.Lerp(transform.localPosition, parent.localPosition + bodyOffset, speed * Time.deltaTime);

        if (doRotation)
        {
            float newX = parent.localEulerAngles.x;
            // Euler angles come back in the range 0 to 360, so they are shifted to -180 to 180
            // before scaling. For example, 350 becomes -10, and then -3.5 at the 0.35 share.
            newX = newX > 180 ? newX - 360 : newX;
            newX *= 0.35f;

            float newY = parent.localEulerAngles.y;
            newY = newY > 180 ? newY - 360 : newY;
            newY *= 0.35f;

            float newZ = parent.localEulerAngles.z;
            newZ = newZ > 180 ? newZ - 360 : newZ;
            newZ *= 0.35f;

            transform.localEulerAngles = new Vector3(Mathf.LerpAngle(transform.localEulerAngles.x, newX, speed * Time.deltaTime), Mathf.LerpAngle(transform.localEulerAngles.y, newY, speed * Time.deltaTime), Mathf.LerpAngle(transform.localEulerAngles.z, newZ, speed * Time.deltaTime));
        }
    }
}
