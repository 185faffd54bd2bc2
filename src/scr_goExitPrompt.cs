/*
 * Runs a quit-confirmation popup that scales in on start and quits the application on Yes. On No
 * or the back action, it scales out and destroys itself. A single flag lets only the first choice
 * act, and OnDestroy removes the back listener.
 */
using UnityEngine;

public class scr_goExitPrompt : MonoBehaviour {
    public scr_button btnNo, btnYes;

    private bool pressedButton = false;

    private void Start(){
        // Init buttons
        this.btnNo.onPressed += this.NoPressed;
        this.btnYes.onPressed += this.YesPressed;
        iTween.ScaleFrom(this.gameObject, Vector3.zero, 0.3f);

        // Listen to go back
        scr_goBackHandler.Instance.OnBackPressed += this.GoBackPressed;
    }

    private void OnDestroy(){
        scr_goBackHandler.Instance.OnBackPressed -= this.GoBackPressed;
    }

    private void NoPressed(scr_button button){
        if(this.pressedButton) return;
        this.pressedButton = true;

        iTween.Stop(this.gameObject);
        iTween.ScaleTo(this.gameObject, Vector3.zero, 0.3f);
        // Destroy waits slightly past the 0.3 s scale-out so the shrink finishes first.
        Destroy(this.gameObject, 0.31f);
    }

    private void YesPressed(scr_button button){
        if(pressedButton) return;
        pressedButton = true;

        Application.Quit();
    }

    private void GoBackPressed(){
        if(!this.pressedButton){
            // Press no button, if pressed ignore
            this.NoPressed(null);
            // Mark as used
            scr_goBackHandler.Instance.MarkBackAsUsed();
        }
    }
}
