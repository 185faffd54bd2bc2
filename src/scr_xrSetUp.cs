/*
 * Starts the VR session at launch: sets stationary tracking, hides the cursor, records the VR type
 * and begins asynchronous Oculus Platform initialisation. Completion chains through three
 * callbacks in order, for initialisation, the entitlement check and the logged-in user, and the
 * application quits if either of the first two fails. Once the user is stored, the menu scene
 * loads as soon as the splash logo animation has finished.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.XR;
using Oculus.Platform;
using Oculus.Platform.Models;

public class scr_xrSetUp : MonoBehaviour
{
    public scr_splash splash;

	// Use this for initialization
	void Start ()
    {
        XRDevice.SetTrackingSpaceType(TrackingSpaceType.Stationary);
        Cursor.visible = false;

        PuppetFeverVR.vrType = VrType.OCULUS;
        Core.AsyncInitialize().OnComplete(OculusCallback);

        // These settings apply right after the asynchronous request and do not wait for any
        // callback.
        OVRManager.instance.chromatic = false;
        OVRManager.gpuLevel = 2;
        OVRManager.cpuLevel = 2;
    }

    private void OculusCallback(Message msg)
    {
        Debug.Log("Core is initialized: " + Core.IsInitialized());
        if (msg != null && ! msg.IsError && msg.GetPlatformInitialize().Result == 0)
        {
            Debug.Log("Initialized");
            Entitlements.IsUserEntitledToApplication().OnComplete(EntitlementCallback);
        }
        else
        {
            Debug.Log("Failed Initlaize: " + msg.GetError().Message);
            UnityEngine.Application.Quit();
        }
    }

    private void EntitlementCallback(Message msg)
    {
        if (! msg.IsError)
        {
            Debug.Log("Check succeeded");
            Users.GetLoggedInUser().OnComplete(GetLoggedInUserCallback);
        }
        else
        {
            Debug.Log("Failed check: " + msg.GetError().Message);
            UnityEngine.Application.Quit();
        }
    }

    private void GetLoggedInUserCallback(Message<Oculus.Platform.Models.User> msg)
    {
        if (msg.IsError)
        {
            Debug.Log("Failed to retrieve user with error: " + msg.GetError().Message);
        }
        // The user is read and stored even when the message reports an error.
        Oculus.Platform.Models.User user = msg.GetUser();

        OculusData.Instance.SetUserData(user);

        CheckIfReadyToSwitch();
    }


    /// <summary>
    /// While the logo is still playing, GoToMenu becomes its completion callback and replaces any
    /// callback set earlier.
    /// </summary>
    private void CheckIfReadyToSwitch()
    {
        if(splash.LogoAnimationFinished())
        {
            GoToMenu();
        }
        else
        {
            splash.OnAnimationFinished = GoToMenu;
        }
    }

    public void GoToMenu()
    {
        SceneManager.LoadScene("s_menu");
    }
}
