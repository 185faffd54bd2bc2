/*
 * Base inventory panel behaviour that plays an optional hover sound and reports a protected
 * pick-up flag that derived panels can change.
 */
using UnityEngine;

public class scr_baseInventoryPanel : MonoBehaviour
{
    public bool useCoin = false;
    public AudioSource sndIconHover;

    protected bool pickUpEnabled = true;

    public void PlayIconFeedback()
    {
        if(sndIconHover != null)
        {
            sndIconHover.PlayOneShot(sndIconHover.clip);
        }
    }

    public bool CanPickUpPuppets()
    {
        return pickUpEnabled;
    }
}
