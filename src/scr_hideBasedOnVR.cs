/*
 * At start, deactivates this object unless ShowFor matches the current VR type.
 */
using UnityEngine;

public class scr_hideBasedOnVR : MonoBehaviour {


    public VrType ShowFor;
	// Use this for initialization
	void Start () {
        if (ShowFor != PuppetFeverVR.vrType)
            this.gameObject.SetActive(false);
    }
	
	
}
