/*
 * Debug camera control: F1 toggles whether the VR view is mirrored to the desktop, and numpad keys
 * move this object at one unit per second relative to playerStart. The static accessor returns the
 * instance that ran Start most recently.
 */
using UnityEngine;
using UnityEngine.XR;

public class scr_toggleVRView : MonoBehaviour
{
    /// <summary>
    /// Null until Start runs; a later instance's Start overwrites it.
    /// </summary>
    private static scr_toggleVRView instance = null;

    private bool isActive;

    const float speed = 1.0f;

    public Vector3 offset = Vector3.zero;

    public Vector3 playerStart = Vector3.zero;

    private Transform cameraRig;

    // Game Instance Singleton
    public static scr_toggleVRView Instance
    {
        get
        {
            return instance;
        }
    }

    // Use this for initialization
    void Start()
    {
        instance = this;

        isActive = false;
        // showDeviceView is the inverse of isActive, so the mirror starts on.
        XRSettings.showDeviceView = !isActive;

        cameraRig = transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            isActive = !isActive;
            XRSettings.showDeviceView = !isActive;
        }
        // Movement builds up in offset, and the position is rebuilt from playerStart plus offset.
        // Moves made to this transform elsewhere are therefore replaced while a key is held. Keys
        // 8 and 5 move along minus and plus z, 4 and 6 along plus and minus x, and 7 and 9 along
        // minus and plus y.
        if (Input.GetKey(KeyCode.Keypad8))
        {
            offset.z -= speed * Time.deltaTime;
            cameraRig.transform.position = playerStart + offset;
        }
        if (Input.GetKey(KeyCode.Keypad5))
        {
            offset.z += speed * Time.deltaTime;
            cameraRig.transform.position = playerStart + offset;
        }
        if (Input.GetKey(KeyCode.Keypad4))
        {
            offset.x += speed * Time.deltaTime;
            cameraRig.transform.position = playerStart + offset;
        }
        if (Input.GetKey(KeyCode.Keypad6))
        {
            offset.x -= speed * Time.deltaTime;
            cameraRig.transform.position = playerStart + offset;
        }
        if (Input.GetKey(KeyCode.Keypad7))
        {
            offset.y -= speed * Time.deltaTime;
            cameraRig.transform.position = playerStart + offset;
        }
        if (Input.GetKey(KeyCode.Keypad9))
        {
            offset.y += speed * Time.deltaTime;
            cameraRig.transform.position = playerStart + offset;
        }
    }
}
