/*
 * Lays out a grid of puppet icons on a box that opens when pointed at, and makes those icons
 * selectable while the box is open. Its scr_panelGroup calls Initialize from its Start, which
 * builds the icons and leaves them hidden. Hovering drives the box's Animator. When the Animator
 * behaviour reports the box open, Expand moves and enlarges the panel, the icons appear a frame
 * later, and the panel registers with its group. While the panel is open and pick-up is enabled,
 * Update marks the icons that an idle controller points at; the group calls Compress to close the
 * panel, and Reset does the same silently.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_inventoryPanel : scr_baseInventoryPanel {

    public Material iconMaterial;

    //The amount of icons to be displayed horizontally
    public int panelWidth = 3;
    //The amount of icons to be displayed vertically
    public int panelHeight = 4;

    public float slotHeight;
    public float slotWidth;

    public float horizontalEdgeOffset;
    public float verticalEdgeOffset;

    public float iconScale = 1.0f;
    public Vector3 iconSize = Vector3.one;

    public List<PuppetData> puppets = new List<PuppetData>();

    [EnumFlag]
    public PuppetType category = PuppetType.CHARACTERS;

    public GameObject panelBackground;
    public Transform openStateTransform;

    public scr_panelItemIcon baseIcon;

    public Animator puppetBox;

    public AudioSource sndJank;
    public AudioSource sndOpen;
    public AudioSource sndClose;

    public bool alwaysOpen;

    /// <summary>
    /// This field hides the inherited Component.transform property and stays null until Initialize
    /// fills it.
    /// </summary>
    Transform transform;
    /// <summary>
    /// Captured in Initialize; Compress, Reset and Show return the panel to this position.
    /// </summary>
    Vector3 startPosition;
    scr_controlHandler controllers;

    SpriteRenderer spriteRenderer;
    
    //Reference to the panel group this panel belongs to, if any.
    scr_panelGroup group;

    BoxCollider buttonCollider;
    BoxCollider backgroundCollider;

    List<scr_panelItemIcon> inventoryIcons;

    Hand hoveringHand = Hand.LEFT;
    bool panelIsActive = false;
    /// <summary>
    /// True from the moment Expand starts Open until the icons are shown; Compress refuses to close
    /// during this window.
    /// </summary>
    bool isOpening = false;
    bool isHovering = false;
    bool haveInitialized = false;

    public void Initialize(scr_panelGroup panelGroup) {
        group = panelGroup;

        iTween.Init(gameObject);

        buttonCollider = GetComponent<BoxCollider>();
        transform = GetComponent<Transform>();
        spriteRenderer = GetComponent<SpriteRenderer>();

        // Captured before any opening moves the panel.
        startPosition = transform.position;

        controllers = FindObjectOfType<scr_controlHandler>();

        SetUpItemPanel();

        // The panel starts closed, with its background and every icon hidden.
        HidePanel();

        if (!alwaysOpen) {
            // Starts the closed clip at a random point between a quarter and a half of its length,
            // so the boxes do not animate in step.
            puppetBox.Play("Closed", -1, UnityEngine.Random.Range(0.25f, 0.5f));
        }
        haveInitialized = true;
    }

    public void OnEnable () {
        //Set up event for opening the puppetbox
        behaviour_puppetbox_expand expander = puppetBox.GetBehaviour<behaviour_puppetbox_expand>();
        // Removing the handler before adding it keeps a single subscription, however many times
        // the object is enabled.
        expander.OnPuppetBoxOpen -= OnPuppetBoxOpen;
        expander.OnPuppetBoxOpen += OnPuppetBoxOpen;
        
        //Set up initial state if this is intended to always be open
        //Needs bool "haveInitialized" to make sure the panel is initialized 
        //before running this code (on enable might happen immediately before start)
        if (alwaysOpen && haveInitialized) {
            DoAlwaysOpen();
        }
    }

    /// <summary>
    /// Opens the panel without waiting for the box animation: the Expand clip starts at its end
    /// (normalized time 1) and the panel claims the group's active slot. A second call finds the
    /// panel already active, so Expand returns false, and SetActivePanel ignores the call once a
    /// panel is set.
    /// </summary>
    public void DoAlwaysOpen () {
        Expand();
        puppetBox.Play("Expand", -1, 1f);
        if (group != null) {
            group.SetActivePanel(this);
        }
    }

    //Make the panel interactive once the puppetbox has fully opened
    void OnPuppetBoxOpen (behaviour_puppetbox_expand puppetbox) {
        Expand();
        if (group != null) {
            group.SetActivePanel(this);
        }
        // Clears the Hover parameter but leaves isHovering as it is, so SetHover(true) will not
        // replay Jank until SetHover(false) has run.
        puppetBox.SetBool("Hover", false);
    }

    protected virtual void SetUpItemPanel() {
        if (inventoryIcons == null) {
            inventoryIcons = new List<scr_panelItemIcon>();
        }

        // The group is turned back to zero rotation while the icons are laid out, so the
        // background's right and up vectors used below are unrotated; the original rotation is
        // restored at the end.
        Vector3 originalRot = Vector3.zero;
        if (group != null) {
            originalRot = group.transform.eulerAngles;
            group.transform.eulerAngles = Vector3.zero;
        }

        backgroundCollider = panelBackground.GetComponent<BoxCollider>();

        // Half the background's width along its right axis; subtracting it from the centre gives
        // the left edge.
        Vector3 halfRight = panelBackground.transform.right * (panelBackground.transform.localScale.x * 0.5f);

        float xPos = 0f;

        if (group != null && group.panelOrientation == GroupOrientation.LEFT) {   
            // For left-oriented groups the start steps 0.3 of a slot outward from the left edge
            // and is pushed further left by the edge offset; for other orientations it steps
            // inward and to the right.
            xPos = (panelBackground.transform.localPosition - halfRight).x - (slotWidth * 0.3f);
            xPos -= horizontalEdgeOffset;
        }
        else {
            xPos = (panelBackground.transform.localPosition - halfRight).x + (slotWidth * 0.3f);
            xPos += horizontalEdgeOffset;
        }

        Vector3 halfUp = panelBackground.transform.up * (panelBackground.transform.localScale.y * 0.5f);

        // The first row starts one and a half slot heights below the top edge. Example: a
        // background at y 0 with a y scale of 4 and a slotHeight of 1 gives 2 - 1.5 = 0.5 before
        // the vertical offset is added.
        float yPos = (panelBackground.transform.localPosition + halfUp).y - (slotHeight * 1.5f);
        yPos += verticalEdgeOffset;

        for (int i = 0; i < puppets.Count; i++) {
            // A null entry leaves its slot empty, because the next puppet still takes its row and
            // column from its own index.
            if (puppets[i] == null) {
                continue;
            }

            // Rows fill from left to right. Example with a panelWidth of 3: index 4 lands in row
            // 1, column 1.
            int row = i / panelWidth;
            int column = 0;
                
            if (group != null && group.panelOrientation == GroupOrientation.LEFT) {
                // Left-oriented panels count columns from the other side, running from panelWidth
                // down to 1: with a width of 3, index 0 gets column 3 and index 2 gets column 1.
                column = panelWidth - (i % panelWidth);
            }
            else {
                column = i % panelWidth;
            }

            float newXPos = 0f;

            newXPos = xPos + (column * slotWidth);

            float newYPos = yPos - (row * slotHeight);

            scr_panelItemIcon newIcon = GameObject.Instantiate(baseIcon);

            float widthFactor = 0;
            float heightFactor = 0;

            // Every branch yields iconSize minus 1, or 0 when it equals 1, so each local collider
            // side is the slot size times (2 - iconSize). An icon scaled 1.5 gets half a slot, and
            // one scaled 0.5 gets one and a half slots.
            if(iconSize.x > 1) {
                widthFactor = iconSize.x - 1;
            } else if(iconSize.x < 1) {
                widthFactor = iconSize.x - 1;
            }
            if(iconSize.y > 1) {
                heightFactor = iconSize.y - 1;
            } else if(iconSize.y < 1) {
                heightFactor = iconSize.y - 1;
            }

            Vector2 newColliderSize = new Vector2(slotWidth - (slotWidth * widthFactor), slotHeight - (slotHeight * heightFactor));

            // Icons here are never flipped; their scale and material come from this panel's
            // fields.
            newIcon.Initialize(puppets[i], newColliderSize, this, false, iconScale, iconMaterial);
            newIcon.transform.parent = transform;
            newIcon.transform.localPosition = new Vector3(newXPos, newYPos, 0.03f);
            newIcon.transform.localEulerAngles = new Vector3(0f, -180f, 0f);
            newIcon.transform.localScale = iconSize;


            inventoryIcons.Add(newIcon);
        }


        if (group != null) {
            group.transform.eulerAngles = originalRot;
        }
    }

    void Update () {
        // A closed panel has its icons hidden, so no marking is done.
        if (!panelIsActive) {
            return;
        }

        if (pickUpEnabled) {
            UpdateIcons();
        }
    }

    void UpdateIcons () {
        for (int i = 0; i < inventoryIcons.Count; i++) {
            scr_controller controller = null;

            // An icon pointed at by a controller that is in use keeps its current state, while an
            // icon that no controller points at is reset.
            if (controllers.IsControllerPointingAt(inventoryIcons[i].gameObject, out controller)) {
                if (!controller.IsInUse()) {
                    inventoryIcons[i].SetToMarked();
                }
            }
            else {
                inventoryIcons[i].SetToStart();
            }
        }
    }

    public bool BelongsToGroup () {
        return group != null;
    }

    /// <summary>
    /// Expands the panel and makes it interactive.
    /// </summary>
    /// <returns>True when the panel opens, false if it was already open.</returns>
    public bool Expand () {
        if (panelIsActive) {
            return false;
        }

        // The box's own collider stays off while the panel is open; Compress or Reset turns it
        // back on.
        buttonCollider.enabled = false;
        panelIsActive = true;

        // The icons appear one frame later, inside Open.
        StartCoroutine(Open());

        return true;
    }
    
    /// <summary>
    /// Compresses the panel and dissables its interactivity.
    /// </summary>
    /// <returns>True when panel closes.</returns>
    public bool Compress() {
        // Refuses while Open has not yet shown the icons, so the panel cannot be hidden
        // mid-opening; the group keeps the panel active and tries again next frame.
        if (!panelIsActive || isOpening) {
            return false;
        }

        if (sndClose != null) {
            sndClose.Play();
        }

        puppetBox.Play("Compress");
        // Undoes the move and the 1.25 enlargement made by Open.
        transform.position = startPosition;
        transform.localScale = Vector3.one;
        
        HidePanel();
        buttonCollider.enabled = true;

        panelIsActive = false;

        return true;
    }

    /// <summary>
    /// Moves and enlarges the panel at once, waits until the end of the frame, then shows the icons
    /// and clears isOpening.
    /// </summary>
    IEnumerator Open () {
        isOpening = true;
        panelBackground.SetActive(true);
        if (sndOpen != null) {
            sndOpen.Play();
        }
        transform.position = openStateTransform.position;
        transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);

        yield return new WaitForEndOfFrame();

        ShowPanel();
        isOpening = false;
    }

    void HidePanel () {
        panelBackground.SetActive(false);
        for (int i = 0; i < inventoryIcons.Count; i++) {
            inventoryIcons[i].gameObject.SetActive(false);
        }
    }

    void ShowPanel () {
        for (int i = 0; i < inventoryIcons.Count; i++) {
            inventoryIcons[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The group calls this on every panel other than the one it is activating.
    /// </summary>
    public void Hide () {
        transform.position = startPosition - transform.forward.normalized * 0f;
    }

    /// <summary>
    /// The group calls this on every panel after the active one has closed.
    /// </summary>
    public void Show () {
        transform.position = startPosition;
    }

    public BoxCollider GetBackgroundCollider () {
        return backgroundCollider;
    }

    public scr_panelItemIcon[] GetIcons () {
        return inventoryIcons.ToArray();
    }
    /// <summary>
    /// Does nothing before SetUpItemPanel has created the icon list.
    /// </summary>
    public void DarkenInventory () {
        if (inventoryIcons == null) {
            return;
        }

        foreach (scr_panelItemIcon icon in inventoryIcons) {
            icon.DarkenIcon();
        }
    }

    public void BrightenInventory () {
        if (inventoryIcons == null) {
            return;
        }

        foreach (scr_panelItemIcon icon in inventoryIcons) {
            icon.BrightenIcon();
        }
    }   

    public void SetHover (bool to, Hand hand) {
        // Only a change from not hovering to hovering records the hand and restarts the Jank clip
        // and sound; repeated calls with the same value do nothing.
        if (!isHovering && to) {
            hoveringHand = hand;
            puppetBox.Play("Jank");
            puppetBox.SetBool("Hover", to);
            isHovering = to;

            if (sndJank != null) {
                sndJank.Play();
            }
        } 
        else if (isHovering && !to) {
            puppetBox.SetBool("Hover", to);
            isHovering = to; 
        }  
    }

    public bool IsHovering () {
        return isHovering;
    }

    public void DisablePickUpPuppets () {
        // Pick-up is already off, so there is nothing to reset.
        if (!pickUpEnabled) {
            return;
        }

        pickUpEnabled = false;

        // Drops any enlarged icon back to normal size, since Update stops tracking icons once
        // pick-up is off.
        for (int i = 0; i < inventoryIcons.Count; i++) {
            inventoryIcons[i].SetToStart();
        }
    }

    public void EnablePickUpPuppets () {
        pickUpEnabled = true;
    }

    /// <summary>
    /// Closes the panel like Compress, but with no sound or box animation and without the isOpening
    /// check; the group uses it when the whole group is switched off.
    /// </summary>
    public void Reset () {
        transform.position = startPosition;
        transform.localScale = Vector3.one;
        
        HidePanel();
        buttonCollider.enabled = true;

        panelIsActive = false;
    }

    public void Activate () {
        // Called when the group is reactivated, before any always-open panel is expanded.
        puppetBox.Play("Half Open");
    }
}
