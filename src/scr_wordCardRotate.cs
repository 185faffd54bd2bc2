using UnityEngine;

// Tilts a word card as it is moved sideways, and lets it swing back when it stops.
public class scr_wordCardRotate : MonoBehaviour
{
    public float tiltPerSpeed = 20f;
    public float maxTilt = 25f;
    public float smoothing = 8f;

    private Vector3 lastPosition;
    private float tilt;

    private void Start()
    {
        lastPosition = transform.position;
    }

    private void Update()
    {
        float speedX = (transform.position.x - lastPosition.x) / Time.deltaTime;
        lastPosition = transform.position;

        float targetTilt = Mathf.Clamp(-speedX * tiltPerSpeed, -maxTilt, maxTilt);
        tilt = Mathf.Lerp(tilt, targetTilt, smoothing * Time.deltaTime);

        Vector3 euler = transform.localEulerAngles;
        euler.z = tilt;
        transform.localEulerAngles = euler;
    }
}
