/*
 * Swaps the theatre front on stage according to a mask index. Start registers with the service
 * provider and records each front's starting local position. ChangeTheatre moves the previous
 * front to a hidden layer and brings in the new one, instantly the first time and animated with
 * iTween afterwards. ActivateDefaultTheater snaps back to the default front. retiredFront holds
 * the front currently shown between calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class scr_theaterFrontClient : MonoBehaviour
{
    public GameObject[] fronts;
    public GameObject defaultFront;
    public GameObject logo;
    /// <summary>
    /// Layer given to the fronts and the logo when they leave the stage; layer 0 is used to show
    /// them again.
    /// </summary>
    public int stageHideLayer = 11;

    GameObject stageCamera;
    GameObject retiredFront;
    GameObject activeFront;

    Vector3 defaultStartPosition = Vector3.zero;
    List<Vector3> startPosition;

    bool firstFall = true;
    
    void Start()
    {
        ServiceProvider.Instance.RegisterService(this);
        retiredFront = defaultFront;
        defaultStartPosition = defaultFront.transform.localPosition;

        startPosition = new List<Vector3>();
        for (int i = 0; i < fronts.Length; i++)
        {
            startPosition.Add(fronts[i].transform.localPosition);
        }
    }

    public void ChangeTheatre(int maskIndex)
    {
        // Asking for the front already shown does nothing.
        if (fronts[maskIndex].gameObject == retiredFront) return;

        scr_cbUtility.SetLayerRecursively(retiredFront, stageHideLayer);
        if(logo != null)
        {
            logo.layer = stageHideLayer;
        }

        // The first change hides the old front at once and shows the new one at full size.
        if (firstFall)
        {
            retiredFront.SetActive(false);
            activeFront = fronts[maskIndex].gameObject;
            activeFront.transform.localEulerAngles = Vector3.zero;
            activeFront.transform.localPosition = startPosition[maskIndex];
            activeFront.SetActive(true);
            activeFront.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            scr_cbUtility.SetLayerRecursively(activeFront, 0);
            retiredFront = activeFront;
            firstFall = false;
        }
        else
        {
            // Later changes reset the old front to the origin, move it 0.2 along z, and tip it 90
            // degrees on x over 0.5 seconds after a 0.25-second delay. Meanwhile the new front
            // grows from a z-scale of 0.05 to 1 over 0.5 seconds.
            retiredFront.transform.localEulerAngles = Vector3.zero;
            retiredFront.transform.localPosition = Vector3.zero;
            retiredFront.transform.localPosition += new Vector3(0.0f, 0.0f, 0.2f);

            iTween.RotateTo(retiredFront, iTween.Hash("x", 90, "time", 0.5, "islocal", true, "delay", 0.25f, "easetype", iTween.EaseType.easeInSine));

            activeFront = fronts[maskIndex].gameObject;
            activeFront.transform.localEulerAngles = Vector3.zero;
            activeFront.transform.localPosition = startPosition[maskIndex];
            activeFront.SetActive(true);
            activeFront.transform.localScale = new Vector3(1.0f, 1.0f, 0.05f);
            scr_cbUtility.SetLayerRecursively(activeFront, 0);

            iTween.ScaleTo(activeFront, Vector3.one, 0.5f);

            retiredFront = activeFront;
        }
    }

    /// <summary>
    /// Hides the current front and restores the default at its recorded start position. The default
    /// front and the logo go back on layer 0.
    /// </summary>
    public void ActivateDefaultTheater()
    {
        retiredFront.SetActive(false);
        activeFront = defaultFront;
        activeFront.SetActive(true);
        retiredFront = activeFront;

        activeFront.transform.localEulerAngles = Vector3.zero;
        activeFront.transform.localPosition = defaultStartPosition;


        scr_cbUtility.SetLayerRecursively(activeFront, 0);
        if (logo != null)
        {
            logo.layer = 0;
        }
    }
}
