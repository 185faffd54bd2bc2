/*
 * Plays the hangman keyboard sounds. Each quick key press raises the pitch, and Update drops it
 * back after a pause.
 */
using UnityEngine;

public class scr_hangmanKeyboardAudio : MonoBehaviour {
    private const float
        START_KEY_PITCH = 0.8f,
        MAX_KEY_PITCH = 1.4f,
        PITCH_RESET_TIME = 0.3f;

    public AudioSource
        sfxKeyPress,
        sfxErase,
        sfxCorrect,
        sfxSkipped,
        sfxLetterDisappear;

    private float keyPitchTimer;
    private float keyPitch = 1f;
    
    void Start () {
        this.keyPitch = START_KEY_PITCH;
    }
	
	/// <summary>
	/// Once the pitch has left its start value, the timer counts up, and 0.3 s without a key press
	/// resets the pitch to 0.8. IncreaseKeyPitch zeroes the timer, so steady typing keeps the pitch
	/// climbing.
	/// </summary>
	void Update () {
		if(this.keyPitch != START_KEY_PITCH){
            // Timer is counting
            this.keyPitchTimer += Time.deltaTime;
            if(this.keyPitchTimer >= PITCH_RESET_TIME){
                // Stop timer
                this.keyPitch = START_KEY_PITCH;
                this.keyPitchTimer = 0f;
            }
        }
	}

    private void IncreaseKeyPitch(){
        // Pitch rises in steps of 0.1, capped at 1.4: starting from 0.8, the seventh press onward
        // plays at 1.4.
        this.keyPitch = Mathf.Min(this.keyPitch + 0.1f, MAX_KEY_PITCH);
        this.keyPitchTimer = 0f;
    }

    public void PlayKeyPress(){
        // Set pitch
        this.sfxKeyPress.pitch = this.keyPitch;
        this.sfxKeyPress.PlayOneShot(this.sfxKeyPress.clip);

        // Increase pitch
        this.IncreaseKeyPitch();
    }

    public void PlayErase(){
        if(!this.sfxErase.isPlaying) this.sfxErase.Play();
        
        // Reset pitch
        this.keyPitch = START_KEY_PITCH;
    }

    public void PlayCorrect(){
        this.sfxCorrect.Play();
    }

    public void PlaySkipped(){
        this.sfxSkipped.Play();
    }

    public void ResetLetterPitch(){
        this.sfxLetterDisappear.pitch = START_KEY_PITCH;
    }

    public void PlayLetterDisappear(){
        this.sfxLetterDisappear.PlayOneShot(this.sfxLetterDisappear.clip);
        // Each disappear sound raises the pitch of the next one by 0.05 until ResetLetterPitch
        // sets it back to 0.8.
        this.sfxLetterDisappear.pitch += 0.05f;
    }
}
