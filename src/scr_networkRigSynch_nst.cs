/*
 * Spawns and switches a player's avatar on the server, driven by the NST networking package.
 * OnNstStart runs only on the server: it gathers the puppet-master rig and controller-extension
 * transforms and calls SetUp with currentCharacter. SetUp stores those sources, instantiates the
 * character's mask and body, both hands and two extension copies, binds each to its source, passes
 * the character index to the hand controllers and spawns everything. Later, ChangeCharacter
 * destroys and respawns only the mask and body, and HideRig and ShowRig toggle the mask, body and
 * hands. The fields SetUp fills are shared state that these later methods reuse.
 */
using UnityEngine;
using UnityEngine.Networking;

using emotitron.NST;

public class scr_networkRigSynch_nst : NSTComponent, INstStart
{
    //note: dont share the work, duplicate it. otherwise synch issues

    [Header("Network Masks")]
    public scr_networkedFollow_nst maskWizard;
    public scr_networkedFollow_nst maskSorcerer;
    public scr_networkedFollow_nst maskBird;
    public scr_networkedFollow_nst maskTiger;
    public scr_networkedFollow_nst maskSkeleton;

    [Header("Network Bodies")]
    public scr_networkedFollow_nst bodyWizard;
    public scr_networkedFollow_nst bodySorcerer;
    public scr_networkedFollow_nst bodyBird;
    public scr_networkedFollow_nst bodyTiger;
    public scr_networkedFollow_nst bodySkeleton;

    [Header("Network Hands")]
    public scr_networkedFollow_nst handLeft;
    public scr_networkedFollow_nst handRight;
    public scr_networkedFollow_nst handOculusGo;
    public scr_networkSynchScale extension;

    [Header("Camera Rig Positions")]
    public Transform sourceMask;
    public Transform sourceBody;
    public Transform sourceLeft;
    public Transform sourceRight;
    public Transform sourceExtensionLeft;
    public Transform sourceExtensionRight;

    bool haveSetUp;

    private scr_networkedFollow_nst mask;
    private scr_networkedFollow_nst body;
    private scr_networkedFollow_nst left;
    private scr_networkedFollow_nst right;
    /// <summary>
    /// Starts as the skeleton and is what OnNstStart spawns. ChangeCharacter overwrites it before
    /// setup, so a choice made early is used at spawn time.
    /// </summary>
    private Characters currentCharacter = Characters.SKELETEON;

    private scr_networkSynchScale extensionLeft;
    private scr_networkSynchScale extensionRight;
    private scr_controllerNetwork[] networkControllers;

    public void OnNstStart()
    {
        if (!nst.na.IsServer)
            return;
        //get references
        scr_puppetMasterRig otherRig = FindObjectOfType<scr_puppetMasterRig>();
        scr_controlHandler controlHandler = FindObjectOfType<scr_controlHandler>();

        //spawn
        SetUp(otherRig.mask, otherRig.body, otherRig.leftHand, otherRig.rightHand, controlHandler.GetLeftController().extension, controlHandler.GetRightController().extension, currentCharacter);
    }
    public void SetUp(Transform pointMask, Transform pointBody, Transform pointLeft, Transform pointRight, Transform pointExtensionLeft, Transform pointExtensionRight, Characters character)
    {
        if (!nst.na.IsServer)
            return;
        this.sourceMask = pointMask;
        this.sourceBody = pointBody;
        this.sourceLeft = pointLeft;
        this.sourceRight = pointRight;
        this.sourceExtensionLeft = pointExtensionLeft;
        this.sourceExtensionRight = pointExtensionRight;

        SetUp(character);
    }

    private void SetUp(Characters character)
    {
        if (!nst.na.IsServer)
        {
            Debug.Log("is not server, do not spawn");
            return;
        }

        switch (character)
        {
            case Characters.WIZARD:
                mask = Instantiate(maskWizard);
                body = Instantiate(bodyWizard);
                break;
            case Characters.SORCERER:
                mask = Instantiate(maskSorcerer);
                body = Instantiate(bodySorcerer);
                break;
            case Characters.BIRD:
                mask = Instantiate(maskBird);
                body = Instantiate(bodyBird);
                break;
            case Characters.TIGER:
                mask = Instantiate(maskTiger);
                body = Instantiate(bodyTiger);
                break;
            case Characters.SKELETEON:
                mask = Instantiate(maskSkeleton);
                body = Instantiate(bodySkeleton);
                break;
        }
        // Every later use of left is wrapped in a null check, so the code below goes on without a
        // left hand, while mask, body and right are used without any check.
        left = Instantiate(handLeft);
        right = Instantiate(handRight);
        extensionLeft = Instantiate(extension);
        extensionRight = Instantiate(extension);

        mask.SetUp(sourceMask);
        body.SetUp(sourceBody);
        if(left != null)
            left.SetUp(sourceLeft);
        right.SetUp(sourceRight);

        extensionLeft.SetUp(sourceExtensionLeft);
        // The extension prefab must carry both a scale synchroniser and a follower component,
        // since GetComponent is dereferenced directly; both are bound to the same source
        // transform.
        extensionLeft.GetComponent<scr_networkedFollow_nst>().SetUp(sourceExtensionLeft);

        extensionRight.SetUp(sourceExtensionRight);
        extensionRight.GetComponent<scr_networkedFollow_nst>().SetUp(sourceExtensionRight);

        // Slot 0 holds the left hand's controller and slot 1 the right's. A slot stays null when
        // the hand or its component is missing, and both loops that push the character index skip
        // null slots.
        networkControllers = new scr_controllerNetwork[2];

        if(left != null)
        networkControllers[0] = left.GetComponent<scr_controllerNetwork>();
        networkControllers[1] = right.GetComponent<scr_controllerNetwork>();

        NetworkServer.Spawn(mask.gameObject);
        NetworkServer.Spawn(body.gameObject);
        if (left != null)
            NetworkServer.Spawn(left.gameObject);
        NetworkServer.Spawn(right.gameObject);
        NetworkServer.Spawn(extensionLeft.gameObject);
        NetworkServer.Spawn(extensionRight.gameObject);

        // The index sent to the controllers is the enum value cast to int, so reordering
        // Characters changes the numbers the controllers receive.
        currentCharacter = character;
        for (int s = 0; s < networkControllers.Length; s++)
        {
            if (networkControllers[s] == null)
                continue;
            networkControllers[s].SetCharacterIndex((int)character);
        }

        haveSetUp = true;
    }

    /// <summary>
    /// Asking for the current character does nothing. Before setup, only the choice is stored, for
    /// OnNstStart to spawn. After setup, the old mask and body are removed from the network with
    /// NetworkServer.Destroy, then new ones are instantiated, bound to the same stored sources and
    /// spawned. Hands and extensions are kept as they are.
    /// </summary>
    public void ChangeCharacter(Characters character)
    {
        if (!nst.na.IsServer)
            return;
        if (character == currentCharacter)
            return;
        if (!haveSetUp)
        {
            currentCharacter = character;
            return;
        }

        //kill current

        if (mask != null)
            NetworkServer.Destroy(mask.gameObject);
        if (body != null)
            NetworkServer.Destroy(body.gameObject);

        switch (character)
        {
            case Characters.WIZARD:
                mask = Instantiate(maskWizard);
                body = Instantiate(bodyWizard);
                break;
            case Characters.SORCERER:
                mask = Instantiate(maskSorcerer);
                body = Instantiate(bodySorcerer);
                break;
            case Characters.BIRD:
                mask = Instantiate(maskBird);
                body = Instantiate(bodyBird);
                break;
            case Characters.TIGER:
                mask = Instantiate(maskTiger);
                body = Instantiate(bodyTiger);
                break;
            case Characters.SKELETEON:
                mask = Instantiate(maskSkeleton);
                body = Instantiate(bodySkeleton);
                break;
        }

        // networkControllers is assigned only in SetUp, so the haveSetUp check above must come
        // before this loop reads it. Controllers learn the new index before the new mask and body
        // spawn.
        for (int s = 0; s < networkControllers.Length; s++)
        {
            if (networkControllers[s] == null)
                continue;
            networkControllers[s].SetCharacterIndex((int)character);
        }


        mask.SetUp(sourceMask);
        body.SetUp(sourceBody);

        NetworkServer.Spawn(mask.gameObject);
        NetworkServer.Spawn(body.gameObject);

        currentCharacter = character;
    }

    /// <summary>
    /// Neither this method nor ShowRig checks for the server or for null mask, body or right. Call
    /// them only after SetUp has filled those fields on this instance.
    /// </summary>
    public void HideRig()
    {
        mask.Hide();
        body.Hide();
        if (left != null)
            left.Hide();
        right.Hide();
    }

    public void ShowRig()
    {
        mask.Show();
        body.Show();
        if (left != null)
            left.Show();
        right.Show();
    }
}
