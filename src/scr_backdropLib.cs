/*
 * Lets players pick a stage backdrop from a row of pin buttons. Each press swaps the backdrop
 * texture, animates the chosen pin and moves a shared marker onto it. The default backdrop returns
 * when the multiplayer acting phase ends. Buttons and textures are matched by list position.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class scr_backdropLib : MonoBehaviour
{
    public Transform selectedMarker;

    public int defaultIndex = 0;

    public List<scr_button> backdropBtns;
    public List<Texture> backdropTextures;

    public MeshRenderer backdropRenderer;


    public scr_backdropLib()
    {
        selectedMarkerPosition = Vector3.zero;
    }

    private void Start ()
    {
        // The marker's local offset is recorded once, so it sits at the same spot under whichever
        // pin it moves to.
        selectedMarkerPosition = selectedMarker.transform.localPosition;

        for (int i = 0; i < backdropBtns.Count; i++)
        {
            backdropBtns[i].onPressed += backdropButtonPressed;
            // Each pin starts its idle loop at a random point, so the pins don't sway together.
            backdropBtns[i].GetComponentInParent<Animator>().Play("BackdropPinIdle", -1, UnityEngine.Random.Range(0f, 1f));
        }

        ChangeBg(defaultIndex);

        scr_multiplayer networking = FindObjectOfType<scr_multiplayer>();

        if(networking != null)
        {
            networking.onActingEnd += OnActingEnd;
        }
    }

    private void OnActingEnd()
    {
        ChangeBg(defaultIndex);
    }

    private void backdropButtonPressed(scr_button btn)
    {
        int index = backdropBtns.IndexOf(btn);
        ChangeBg(index);
    }

    private void ChangeBg(int index)
    {
        scr_soundhandlerMP.Instance.sndChangeBackdrop.pitch = Random.Range(0.8f, 1.2f);
        scr_soundhandlerMP.Instance.sndChangeBackdrop.Play();

        if (backdropRenderer != null)
        {
            backdropRenderer.materials[0].mainTexture = backdropTextures[index];
        }

        

        // Pick only fires from the idle state, so pressing a pin mid-animation sets no extra
        // trigger.
        if (backdropBtns[index].GetComponentInParent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("BackdropPinIdle"))
            backdropBtns[index].transform.parent.GetComponent<Animator>().SetTrigger("Pick");


        selectedMarker.parent = backdropBtns[index].transform.parent;
        selectedMarker.localPosition = selectedMarkerPosition;
    }
}
