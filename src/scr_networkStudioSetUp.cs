/*
 * Start sets isCompanion to true and then takes the companion branch, which caps the frame rate at
 * 60 and activates each companionOnly object. The other branch sets the XR eye texture scale to 1
 * and activates the hostOnly objects.
 */
using UnityEngine;
using UnityEngine.XR;

public class scr_networkStudioSetUp : MonoBehaviour
{
    bool isCompanion;

    public GameObject[] companionOnly;
    public GameObject[] hostOnly;

    // Start is called before the first frame update
    void Start()
    {
        isCompanion = true;
        if (isCompanion)
        {
            Application.targetFrameRate = 60;
            for (int s = 0; s < companionOnly.Length; s++)
            {
                companionOnly[s].SetActive(true);
            }
        }
        else
        {
            XRSettings.eyeTextureResolutionScale = 1f;

            for (int s = 0; s < hostOnly.Length; s++)
            {
                hostOnly[s].SetActive(true);
            }
        }
    }
}
