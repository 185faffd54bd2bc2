/*
 * Coordinates a set of child scr_inventoryPanel objects so that at most one of them is active at a
 * time. Start collects the child panels, initializes them and opens the always-open ones. Each
 * frame, while no panel is active, it sets hover on the panel a controller points at; a panel
 * becomes active when it reports its opened box through SetActivePanel, which pushes the other
 * panels back. While the active panel is not always open, it is closed once no idle controller's
 * ray hits its background.
 */
using System.Collections.Generic;
using UnityEngine;

public class scr_panelGroup : MonoBehaviour {

    public scr_inventoryPanel[] panels;

    public ExpandDirection expandDirection;
    [Range(0.0f, 2.0f)]
    public float expandMin;
    [Range(0.0f, 2.0f)]
    public float expandMax;

    public GroupOrientation panelOrientation;

    scr_controlHandler controlHandler;

    scr_inventoryPanel activePanel;

    Camera mainCamera;
    Collider groupCollider;

    bool isHidden = false;

    /// <summary>
    /// While this is false, Update neither hovers, opens nor closes any panel.
    /// </summary>
    bool groupIsActive = true;

    void Start () {
        controlHandler = FindObjectOfType<scr_controlHandler>();
        mainCamera = Camera.main;

        groupCollider = GetComponent<Collider>();

        // Replaces any array set in the inspector with the active child panels found at this
        // point.
        panels = GetComponentsInChildren<scr_inventoryPanel>();
        
        for (int i = 0; i < panels.Length; i++) {
            panels[i].Initialize(this);
        }

        // This runs as a second pass so that every panel already has its cached transform and
        // start position before ActivatePanel calls Hide on the others.
        for (int i = 0; i < panels.Length; i++) {
            if (panels[i].alwaysOpen) {
                panels[i].DoAlwaysOpen();
            }
        }
    }

    void Update () {
        if (!groupIsActive) {
            return;
        }

        if (activePanel == null) {
            CheckForActivation();
        }
        else if (!activePanel.alwaysOpen) {
            CheckForDeactivation();
        }
    }

    void CheckForActivation () {
        for (int i = 0; i < panels.Length; i++) {
            scr_controller controller = null;

            if (controlHandler.IsControllerPointingAt(panels[i].gameObject, out controller)) {
                if (!controller.IsInUse()) {
                    panels[i].SetHover(true, controller.handIndex);
                }
                // Stops at the first panel pointed at, even if its controller is busy, so the
                // panels after it keep whatever hover state they had.
                break;
            } 
            else {
                // SetHover ignores the hand when hover is being cleared.
                panels[i].SetHover(false, Hand.LEFT);
            }
        }
    }

    void CheckForDeactivation () {
        bool hitBackground = false;

        // Controllers that are in use are skipped, so if every controller is busy the background
        // counts as missed and the panel closes.
        for (int i = 0; i < controlHandler.controllers.Length; i++) {
            if (!controlHandler.controllers[i].IsInUse()) {
                RaycastHit[] hits = Physics.RaycastAll(controlHandler.controllers[i].GetRay());

                for (int j = 0; j < hits.Length; j++) {
                    if (hits[j].collider == activePanel.GetBackgroundCollider()) {
                        hitBackground = true;
                        break;
                    }
                }
            }
        }

        if (!hitBackground) {
            // Compress may refuse while the panel is still opening, in which case this runs again
            // next frame.
            DeactivatePanel();
        }
    }

    void ActivatePanel (scr_inventoryPanel panel) {
        if (activePanel != null) {
            return;
        }

        int panelToExpand = -1;

        for (int i = 0; i < panels.Length; i++) {
            if (panels[i] == panel) {
                panelToExpand = i;
            }
            else {
                // Every other panel loses its hover and is returned to its start position.
                panels[i].SetHover(false ,Hand.LEFT);
                panels[i].Hide();

            }
        }

        // A panel that is not in this group is ignored, though the other panels have already been
        // reset above.
        if (panelToExpand < 0) {
            return;
        }

        activePanel = panels[panelToExpand];
    }

    void DeactivatePanel () {
        if (activePanel == null) {
            return;
        }

        // activePanel is cleared only when the panel has actually closed.
        if (activePanel.Compress()) {
            activePanel = null;

            for (int i = 0; i < panels.Length; i++) {
                panels[i].Show();
            }
        }
    }

    //Wrapper function to set the group's current active panel. Useful for setting up background panels.
    public void SetActivePanel (scr_inventoryPanel panel) {
        if (activePanel != null) {
            return;
        }

        ActivatePanel(panel);
    }

    public bool IsHidden () {
        return isHidden;
    }

    public void SetGroupEnable (bool to) {
        if (groupIsActive == to) {
            return;
        }

        // Disabling the group closes an active panel unless it is always open, in which case it
        // stays active.
        if (!to && activePanel != null && !activePanel.alwaysOpen) {
            DeactivatePanel();
        }

        groupIsActive = to;
    }

    public void DisablePuppetPickUp () {
        scr_inventory.Instance.DisableInventory();

        for (int i = 0; i < panels.Length; i++) {
            panels[i].DisablePickUpPuppets();
        }
    }

    public void EnablePuppetPickUp () {
        scr_inventory.Instance.ActivateInventory();

        for (int i = 0; i < panels.Length; i++) {
            panels[i].EnablePickUpPuppets();
        }
    }

    public PuppetData[] GetPuppetData () {
        List<PuppetData> data = new List<PuppetData>();

        for (int i = 0; i < panels.Length; i++) {
            data.AddRange(panels[i].puppets);
        }

        return data.ToArray();
    }

    public scr_panelItemIcon[] GetPuppetIcons () {
        List<scr_panelItemIcon> icons = new List<scr_panelItemIcon>();

        for (int i = 0; i < panels.Length; i++) {
            icons.AddRange(panels[i].GetIcons());
        }

        return icons.ToArray();
    }

    public void DeactivatePanelGroup () {
        if (!groupIsActive) {
            return;
        }

        // Unlike SetGroupEnable, this clears activePanel directly and resets every panel,
        // always-open ones included, without sound or box animation.
        groupIsActive = false;
        activePanel = null;

        for (int i = 0; i < panels.Length; i++) {
            panels[i].Reset();
            panels[i].gameObject.SetActive(false);
        }
    }

    public void ActivatePanelGroup () {
        if (groupIsActive) {
            return;
        }

        // groupIsActive is false at this point, so this call only sets it and closes nothing.
        SetGroupEnable(true);

        for (int i = 0; i < panels.Length; i++) {
            // Enabling a panel runs its OnEnable, which already reopens an initialized always-open
            // panel; the DoAlwaysOpen call below then finds it open, so Expand returns false and
            // the active slot stays as it was.
            panels[i].gameObject.SetActive(true);
            panels[i].Activate();
            if (panels[i].alwaysOpen) {
                panels[i].DoAlwaysOpen();
            }
        }
    }

    public void DarkenIcons () {
        for (int i = 0; i < panels.Length; i++) {
            panels[i].DarkenInventory();
        }
    }

    public void BrightenIcons () {
        for (int i = 0; i < panels.Length; i++) {
            panels[i].BrightenInventory();
        }
    }
}
