/*
 * Shows up to three puppet icons in fixed slots and lets controllers mark them. Initialize
 * replaces the current icons with fresh ones for the given puppets, turns pick-up on and shows the
 * panel with a spin. DisablePickUps can shrink and hide the panel, and EnablePickUps brings it
 * back, cancelling a hide that is still in progress. The inherited pickUpEnabled flag gates the
 * per-frame marking.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_quickInventoryPanel : scr_baseInventoryPanel {

    public Transform positionOne;
    public Transform positionTwo;
    public Transform positionThree;

    public GroupOrientation panelOrientation;
    public Vector3 colliderSize = Vector3.one;

    public scr_panelItemIcon baseIcon;

    public float puppetSize = 2.5f;

    List<scr_panelItemIcon> icons = new List<scr_panelItemIcon>();

    scr_controlHandler controllers;

    /// <summary>
    /// Holds the pending or finished hide coroutine and is cleared only by DoActivationAnimation.
    /// </summary>
    Coroutine hideRoutine;

    void Start () {
        controllers = FindObjectOfType<scr_controlHandler>();
    }

    public void Initialize (PuppetData slotOne, PuppetData slotTwo, PuppetData slotThree) {
        SetUpPanel(slotOne, slotTwo, slotThree);
    }

    /// <summary>
    /// Clears all the puppet data out of the panel and updates it with new icons.
    /// </summary>
    private void SetUpPanel (PuppetData slotOne, PuppetData slotTwo, PuppetData slotThree) {
        // The old icons are destroyed before new ones are made, so the list holds only the current
        // slots.
        if (icons.Count > 0) {
            for (int i = 0; i < icons.Count; i++) {
                Destroy(icons[i].gameObject);
            }
            icons.Clear();
        }

        // A null slot gets no icon, so the list can hold fewer than three entries and its indices
        // need not match the slot numbers.
        if (slotOne != null) {
            scr_panelItemIcon icon = Instantiate(baseIcon, positionOne);
            icon.transform.localPosition = new Vector3(0, 0, -0.01f);
            // Icons are mirrored for left-oriented panels; no material is passed, so the prefab's
            // material is kept.
            icon.Initialize(slotOne, colliderSize, this, panelOrientation == GroupOrientation.LEFT, puppetSize, null);

            icons.Add(icon);
        }
        
        if (slotTwo != null) {
            scr_panelItemIcon icon = Instantiate(baseIcon, positionTwo);
            icon.transform.localPosition = new Vector3(0, 0, -0.01f);
            icon.Initialize(slotTwo, colliderSize, this, panelOrientation == GroupOrientation.LEFT, puppetSize, null);

            icons.Add(icon);
        }

        if (slotThree != null) {
            scr_panelItemIcon icon = Instantiate(baseIcon, positionThree);
            icon.transform.localPosition = new Vector3(0, 0, -0.01f);
            icon.Initialize(slotThree, colliderSize, this, panelOrientation == GroupOrientation.LEFT, puppetSize, null);

            icons.Add(icon);
        }

        pickUpEnabled = true;

        gameObject.SetActive(true);
        DoActivationAnimation();
    }

    void Update () {
        if (pickUpEnabled) {
            UpdateIcons();
        }
    }

    void UpdateIcons () {
        for (int i = 0; i < icons.Count; i++) {
            scr_controller controller = null;

            // A busy controller leaves the icon as it is, while an icon that nobody points at is
            // reset.
            if (controllers.IsControllerPointingAt(icons[i].gameObject, out controller)) {
                if (!controller.IsInUse()) {
                    icons[i].SetToMarked();
                }
            }
            else {
                icons[i].SetToStart();
            }
        }
    }

    public scr_panelItemIcon[] GetPuppetIcons () {
        return icons.ToArray();
    }

    public void DisablePickUps (bool shouldHide) {
        pickUpEnabled = false;
        // A coroutine cannot be started on an inactive object, so a panel that is already hidden
        // is left as it is.
        if (shouldHide && gameObject.activeInHierarchy) {
            hideRoutine = StartCoroutine(DoHideAnimation());
        }
    }

    public void EnablePickUps () {
        pickUpEnabled = true;
        // A pending hide counts as hidden, and DoActivationAnimation stops it before it can
        // deactivate the object.
        if (!gameObject.activeInHierarchy || hideRoutine != null) {
            gameObject.SetActive(true);
            DoActivationAnimation();
        }
    }

    public void DarkenIcons () {
        if (icons == null) {
            return;
        }

        foreach (scr_panelItemIcon icon in icons) {
            icon.DarkenIcon();
        }
    }

    public void BrightenIcons () {
        if (icons == null) {
            return;
        }

        foreach (scr_panelItemIcon icon in icons) {
            icon.BrightenIcon();
        }
    }

    IEnumerator DoHideAnimation () {
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
        // Waits slightly longer than the 0.3 second tween so that it has finished before the
        // object is turned off; the scale is then reset to one for the next showing.
        yield return new WaitForSeconds(0.4f);
        gameObject.SetActive(false);
        gameObject.transform.localScale = Vector3.one;
    }

    void DoActivationAnimation () {
        // Stops any running shrink tween and restores full scale, so a show that interrupts a hide
        // starts from normal size.
        iTween.Stop(gameObject, "scaleto");
        gameObject.transform.localScale = Vector3.one;
        if (hideRoutine != null) {
            StopCoroutine(hideRoutine);
            hideRoutine = null;
        }
        // iTween rotation amounts are given in whole turns, so this spins the panel through one
        // full negative turn about x over 0.8 seconds and ends where it began.
        iTween.RotateBy(gameObject, iTween.Hash("x", -1, "time", 0.8f, "easetype", iTween.EaseType.easeOutSine));
    }
}
