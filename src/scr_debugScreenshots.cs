/*
 * Saves a screenshot each time the capture key is pressed, named from the suffix and the current
 * time, at scaleFactor times the screen resolution.
 */
using UnityEngine;

public class scr_debugScreenshots : MonoBehaviour
{
    public KeyCode captureKey = KeyCode.F2;
    public int scaleFactor = 1;
    public string suffix = "scrn";

    private void Update()
    {
        if (Input.GetKeyDown(captureKey))
        {
            Debug.Log("Should capture");
            ScreenCapture.CaptureScreenshot(suffix +"-"+ System.DateTime.Now.ToString("yyyy-MM-dd--HH-mm-ss") + ".png", scaleFactor);
        }
    }
}
