/*
 * Turns the scr_button on the same object into a mask selector. Start subscribes to its hover and
 * press events. Hovering plays a sound at a random pitch and shakes the object. Pressing a button
 * flagged isNoMask hides the master rig's mask, body and hands. Pressing any other button, unless
 * the dressing locker's cooldown is active, shows them again and switches the locker to maskIndex.
 */
using UnityEngine;

public class scr_maskButton : MonoBehaviour {

    public int maskIndex;
    public AudioSource sourcePress;
    public AudioSource sourceHover;
    public scr_dressingLocker dressWall;
    public scr_studio studio;
    public bool isNoMask;
    scr_button button;

	// Use this for initialization
	void Start () {
        // A scr_button must sit on the same GameObject, or the subscriptions below throw.
        button = GetComponent<scr_button>();
        button.onHoverEnter += OnHover;
        button.onHoverLeave += OnLeave;
        button.onPressed += OnPressed;
	}
	
	void OnPressed(scr_button button)
    {
        if (isNoMask)
        {
            //For the NOMASK & NOBODY mask, hide the mask & body of the master
            scr_puppetMasterRig master = studio.GetPuppetMasterRig();
            // The rig is set in scr_studio.SetUpStudio, so this is null if that has not run yet.
            if(master != null)
            {
                master.mask.gameObject.SetActive(false);
                master.body.gameObject.SetActive(false);
                studio.HideHands();
            }
        }
        else
        {
            //Show all "normal" masks again
            if (dressWall.CooldownActive()) return;

            scr_puppetMasterRig master = studio.GetPuppetMasterRig();
            if (master != null)
            {
                master.mask.gameObject.SetActive(true);
                master.body.gameObject.SetActive(true);
                studio.ShowHands();
            }

            // The sound plays only when the locker's current index differs from maskIndex, but
            // ChangeMaster runs either way.
            if(dressWall.CurrentIndex() != maskIndex) sourcePress.Play();
            //for the non-"NO" masks, change the dressing locker
            dressWall.ChangeMaster(maskIndex, false);
        }
    }

    void OnHover(scr_button button)
    {
        // Each hover gets a pitch between 0.8 and 1.2, so repeated hovers vary.
        sourceHover.pitch = Random.Range(0.8f, 1.2f);
        sourceHover.Play();

        //Wiggle a bit
        iTween.ShakeRotation(gameObject, iTween.Hash("x", 5f, "time", 0.2f));
    }

    void OnLeave(scr_button button)
    {
       
    }
}
