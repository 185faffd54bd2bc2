/*
 * Keeps the screen from sleeping and checks every frame whether the headset is worn, logging each
 * change. headsetIsOn starts false, so the first frame that reads as worn logs an addition.
 */
using UnityEngine;
using UnityEngine.XR;

public class scr_headsetPresenceTest : MonoBehaviour {
    private bool headsetIsOn;

    void Start () {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if(headsetIsOn)
        {
            if(HeadsetIsOff())
            {
                   Debug.Log("Headset removed");
                   headsetIsOn =false;
               
            }
        }
        else
        {
            if(HeadsetIsOn())
            {
                   Debug.Log("Headset added");
                headsetIsOn = true;
            }
        }
        
    }

    private bool HeadsetIsOn()
    {
        UserPresenceState state = XRDevice.userPresence;  

        // Unknown and -1 readings also count as worn, so the flag turns off only on an explicit
        // NotPresent reading.
        return (state == UserPresenceState.Present || state == UserPresenceState.Unknown || (int)state == -1);
    }

    private bool HeadsetIsOff()
    {
        UserPresenceState state = XRDevice.userPresence;

        return (state == UserPresenceState.NotPresent);
    }
}
