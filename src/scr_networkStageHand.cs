/*
 * Runs the stage for a networked performer: it opens and closes the curtain animators with
 * matching sounds, shows one of three stage fronts and dresses the performer's rig in a
 * mask-and-body costume. AssignRig stores the rig and dresses it in the current costume. SetMask
 * undresses the previous costume, records the new one and dresses again, and ChangeAll also
 * chooses the front that goes with the mask. Costume pieces are existing scene objects that are
 * reparented on and off the rig, never created or destroyed.
 */
using UnityEngine;

public class scr_networkStageHand : MonoBehaviour
{
    [Header("Curtains")]
    public Animator[] curtains;

    [Header("Stages")]
    public GameObject stageFrontCrypt;
    public GameObject stageFrontJungle;
    public GameObject stageFrontWizard;

    [Header("Masks")]
    public GameObject maskSkeleton;
    public GameObject maskWizard;
    public GameObject maskSorcerer;
    public GameObject maskBird;
    public GameObject maskTiger;
    [Header("Bodies")]
    public GameObject bodySkeleton;
    public GameObject bodyWizard;
    public GameObject bodySorcerer;
    public GameObject bodyBird;
    public GameObject bodyTiger;

    /// <summary>
    /// Defaults to WIZARD, the first Mask value, so a rig assigned before any SetMask call wears
    /// the wizard costume.
    /// </summary>
    Mask currentMask;
    Front currentFront;

    scr_networkRig rig;

    public enum Mask
    {
        WIZARD,
        SORCERER,
        BIRD,
        TIGER,
        SKELETON
    }

    public enum Front
    {
        CRYPT,
        JUNGLE,
        WIZARD
    }

    /// <summary>
    /// PutOnCostume returns early while rig is null, so SetMask calls made before this only record
    /// the choice. Assigning the rig then applies that recorded costume.
    /// </summary>
    public void AssignRig(scr_networkRig rig)
    {
        this.rig = rig;

        PutOnCostume();
    }

    public void OpenCurtains()
    {
        //curtains up
        scr_soundhandlerMP.Instance.sndCurtainUp.Play();

        // "open" and "close" must exist as trigger parameters on every curtain Animator. With an
        // empty array, only the sound plays.
        for (int s = 0; s < curtains.Length; s++)
        {
            curtains[s].SetTrigger("open");
        }
    }

    public void CloseCurtains()
    {
        //curtains down
        scr_soundhandlerMP.Instance.sndCurtainDown.Play();

        for (int s = 0; s < curtains.Length; s++)
        {
            curtains[s].SetTrigger("close");
        }
    }

    public void ChangeAll(Mask mask)
    {
        SetMask(mask);
        // Each mask picks its scenery: bird and tiger use the jungle front, wizard and sorcerer
        // the wizard front, and skeleton the crypt front.
        switch (mask)
        {
            case Mask.BIRD:
            case Mask.TIGER:
                SetFront(Front.JUNGLE);
                break;
            case Mask.WIZARD:
            case Mask.SORCERER:
                SetFront(Front.WIZARD);
                break;
            case Mask.SKELETON:
                SetFront(Front.CRYPT);
                break;
        }
    }
    public void SetFront(Front front)
    {
        // All three fronts are switched off first, so for any Front value exactly one ends up
        // active.
        stageFrontCrypt.SetActive(false);
        stageFrontJungle.SetActive(false);
        stageFrontWizard.SetActive(false);
        switch (front)
        {
            case Front.CRYPT:
                stageFrontCrypt.SetActive(true);
                break;
            case Front.JUNGLE:
                stageFrontJungle.SetActive(true);
                break;
            case Front.WIZARD:
                stageFrontWizard.SetActive(true);
                break;
        }
        currentFront = front;
    }
    public void SetMask(Mask mask)
    {
        // RemoveCostume reads currentMask, so it must run before the field is overwritten. For
        // example, SetMask(TIGER) from the default parks the wizard pieces, stores TIGER and
        // attaches the tiger pieces.
        RemoveCostume();
        currentMask = mask;
        PutOnCostume();
    }


    private void RemoveCostume()
    {
        // The outgoing pieces are unparented and moved to (999, 999, 999) rather than deactivated.
        // They leave the rig but stay active in the scene for the next PutOnCostume.
        switch (currentMask)
        {
            case Mask.SKELETON:
                maskSkeleton.transform.parent = null;
                maskSkeleton.transform.position = new Vector3(999, 999, 999);
                bodySkeleton.transform.parent = null;
                bodySkeleton.transform.position = new Vector3(999, 999, 999);
                break;
            case Mask.WIZARD:
                maskWizard.transform.parent = null;
                maskWizard.transform.position = new Vector3(999, 999, 999);
                bodyWizard.transform.parent = null;
                bodyWizard.transform.position = new Vector3(999, 999, 999);
                break;
            case Mask.SORCERER:
                maskSorcerer.transform.parent = null;
                maskSorcerer.transform.position = new Vector3(999, 999, 999);
                bodySorcerer.transform.parent = null;
                bodySorcerer.transform.position = new Vector3(999, 999, 999);
                break;
            case Mask.BIRD:
                maskBird.transform.parent = null;
                maskBird.transform.position = new Vector3(999, 999, 999);
                bodyBird.transform.parent = null;
                bodyBird.transform.position = new Vector3(999, 999, 999);
                break;
            case Mask.TIGER:
                maskTiger.transform.parent = null;
                maskTiger.transform.position = new Vector3(999, 999, 999);
                bodyTiger.transform.parent = null;
                bodyTiger.transform.position = new Vector3(999, 999, 999);
                break;
        }
    }

    private void PutOnCostume()
    {
        if (rig == null)
            return;
        // The mask is placed exactly on the rig's mask transform with zero rotation. The body sits
        // 0.22 units down the local Y axis of the rig's body transform.
        switch (currentMask)
        {
            case Mask.SKELETON:
                maskSkeleton.transform.parent = rig.mask;
                maskSkeleton.transform.localPosition = Vector3.zero;
                maskSkeleton.transform.localEulerAngles = Vector3.zero;

                bodySkeleton.transform.parent = rig.body;
                bodySkeleton.transform.localPosition = new Vector3(0, -0.22f, 0);
                bodySkeleton.transform.localEulerAngles = Vector3.zero;
                break;
            case Mask.WIZARD:
                maskWizard.transform.parent = rig.mask;
                maskWizard.transform.localPosition = Vector3.zero;
                maskWizard.transform.localEulerAngles = Vector3.zero;

                bodyWizard.transform.parent = rig.body;
                bodyWizard.transform.localPosition = new Vector3(0, -0.22f, 0);
                bodyWizard.transform.localEulerAngles = Vector3.zero;
                break;
            case Mask.SORCERER:
                maskSorcerer.transform.parent = rig.mask;
                maskSorcerer.transform.localPosition = Vector3.zero;
                maskSorcerer.transform.localEulerAngles = Vector3.zero;

                bodySorcerer.transform.parent = rig.body;
                bodySorcerer.transform.localPosition = new Vector3(0, -0.22f, 0);
                bodySorcerer.transform.localEulerAngles = Vector3.zero;
                break;
            case Mask.BIRD:
                maskBird.transform.parent = rig.mask;
                maskBird.transform.localPosition = Vector3.zero;
                maskBird.transform.localEulerAngles = Vector3.zero;

                bodyBird.transform.parent = rig.body;
                bodyBird.transform.localPosition = new Vector3(0, -0.22f, 0);
                bodyBird.transform.localEulerAngles = Vector3.zero;
                break;
            case Mask.TIGER:
                maskTiger.transform.parent = rig.mask;
                maskTiger.transform.localPosition = Vector3.zero;
                maskTiger.transform.localEulerAngles = Vector3.zero;

                bodyTiger.transform.parent = rig.body;
                bodyTiger.transform.localPosition = new Vector3(0, -0.22f, 0);
                bodyTiger.transform.localEulerAngles = Vector3.zero;
                break;
        }
    }
}
