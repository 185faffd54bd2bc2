/*
 * Drives a character avatar's animation from game events. Most public methods fire a named trigger
 * on the character Animator, while a few jump straight to a state with Play and bypass
 * transitions. Idle and ResetTriggers work together so that a return to idle starts clean, and
 * SetNameSignColor recolors the sign mesh from a name card.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class scr_animatedAvatar : MonoBehaviour
{
    public GameObject scorePortrait;

    public Animator characterAnimator;
    public Animator buzzerAnimator;
    public Animator hatchAnimator;

    public ParticleSystem pfxSweat;

    public Transform lookAtPoint;
    public Transform mask;
    public GameObject maskPrefab;
    public GameObject nameSign;
    public Transform CardGrabPoint;

    public AudioClip victoryFanfare;

    public MeshRenderer cardSignRenderer;

    public string maskType = string.Empty;
    public string victoryAnimation = string.Empty;

    private void Start ()
    {
        if (hatchAnimator == null)
        {

        }
    }

    public void GuessCorrect()
    {
        characterAnimator.SetTrigger("correct");
    }

    public void GuessInCorrect()
    {
        characterAnimator.SetTrigger("inCorrect");
    }

    public void AddPillow()
    {

    }

    public void MakeReadyToGuess()
    {
        characterAnimator.SetTrigger("ready");
    }

    public void HitBuzzer()
    {
        characterAnimator.SetTrigger("buzzerHit");
    }

    public void Clap()
    {
        characterAnimator.SetTrigger("clap");
    }

    public void Anticipation()
    {
        characterAnimator.SetTrigger("anticipate");
    }

    private void ShowBuzzer()
    {
        buzzerAnimator.Play("ShowBuzzer");
    }

    private void HideBuzzer()
    {
        buzzerAnimator.Play("HideBuzzer");
    }

    public void Idle()
    {
        // A random normalized start time for the idle state, so avatars sharing the clip don't
        // play it in step.
        float rnd = UnityEngine.Random.Range(0f, 1f);
        // Unity triggers stay set until a transition consumes them, so clearing them first stops
        // an earlier, unconsumed trigger from pulling the avatar out of idle.
        ResetTriggers();
        characterAnimator.SetTrigger("idle");
        // Layer -1 lets Unity find the layer holding the state, and an rnd of 0.5 starts the loop
        // halfway through.
        characterAnimator.Play("idle", -1, rnd);
    }

    public void PresentNameSign()
    {
        characterAnimator.Play("RewardHoverBlend");
    }

    public void Watch()
    {
        characterAnimator.SetTrigger("watch");
    }

    public void PlayJoin()
    {
        characterAnimator.Play("Join Lobby");
    }

    public void PlayVictory()
    {
        characterAnimator.Play(victoryAnimation);
    }

    public void SetTalk()
    {
        characterAnimator.SetTrigger("talk");
    }

    public void ResetTriggers()
    {
        characterAnimator.ResetTrigger("buzzerHit");
        characterAnimator.ResetTrigger("correct");
        characterAnimator.ResetTrigger("inCorrect");
        characterAnimator.ResetTrigger("ready");
        characterAnimator.ResetTrigger("openHatch");
        characterAnimator.ResetTrigger("clap");
        characterAnimator.ResetTrigger("idle");
        characterAnimator.ResetTrigger("anticipate");
        characterAnimator.ResetTrigger("watch");
        characterAnimator.ResetTrigger("talk");
    }

    public void SetNameSignColor(scr_nameCard nameCard)
    {
        if(nameCard != null)
        {
            // Renderer.materials hands back a copy of the array, so the copy's slot is changed and
            // the whole array is assigned back. Slot 1 is the second material, so the renderer
            // needs at least two.
            Material[] mats = cardSignRenderer.materials;
            mats[1] = nameCard.GetColor();
            cardSignRenderer.materials = mats;
        }
    }
}
