/*
 * Spawns one player's networked avatar from the server side. Start runs only on the server: it
 * finds the puppet-master rig and the control handler in the scene, then calls the seven-argument
 * SetUp with their mask, body, hand and controller-extension transforms and the skeleton
 * character. That SetUp stores the transforms as sources and passes on to SetUp(character).
 * SetUp(character) instantiates the chosen mask and body, both hands and two copies of the
 * extension prefab, binds each copy to its source and spawns all six on the network.
 */
using UnityEngine;
using UnityEngine.Networking;

public class scr_networkRigSynch : NetworkBehaviour
{
    //note: dont share the work, duplicate it. otherwise synch issues

    [Header("Network Masks")]
    public scr_networkedFollow maskWizard;
    public scr_networkedFollow maskSorcerer;
    public scr_networkedFollow maskBird;
    public scr_networkedFollow maskTiger;
    public scr_networkedFollow maskSkeleton;

    [Header("Network Bodies")]
    public scr_networkedFollow bodyWizard;
    public scr_networkedFollow bodySorcerer;
    public scr_networkedFollow bodyBird;
    public scr_networkedFollow bodyTiger;
    public scr_networkedFollow bodySkeleton;

    [Header("Network Hands")]
    public scr_networkedFollow handLeft;
    public scr_networkedFollow handRight;
    public scr_networkedExtension extension;

    [Header("Camera Rig Positions")]
    public Transform sourceMask;
    public Transform sourceBody;
    public Transform sourceLeft;
    public Transform sourceRight;
    public Transform sourceExtensionLeft;
    public Transform sourceExtensionRight;

    bool haveSetUp;
    Characters currentCharacter;

    private scr_networkedFollow mask;
    private scr_networkedFollow body;
    private scr_networkedFollow left;
    private scr_networkedFollow right;

    private scr_networkedExtension extensionLeft;
    private scr_networkedExtension extensionRight;

    private void Start()
    {
        // Clients return at once, so the scene lookups and spawning happen only on the server.
        // Both lookups must find an object, or the member accesses in the SetUp call below throw.
        if (!isServer)
            return;
        //get references
        scr_puppetMasterRig otherRig = FindObjectOfType<scr_puppetMasterRig>();
        scr_controlHandler controlHandler = FindObjectOfType<scr_controlHandler>();

        //spawn
        SetUp(otherRig.mask, otherRig.body, otherRig.leftHand, otherRig.rightHand, controlHandler.GetLeftController().extension, controlHandler.GetRightController().extension,Characters.SKELETEON);
    }
    public void SetUp(Transform pointMask, Transform pointBody, Transform pointLeft, Transform pointRight, Transform pointExtensionLeft, Transform pointExtensionRight, Characters character)
    {
        if (!isServer)
            return;
        // Sources go into fields before SetUp(character) runs because that overload reads these
        // fields, not parameters. Calling it directly uses whatever sources are already stored,
        // including values set in the inspector.
        this.sourceMask = pointMask;
        this.sourceBody = pointBody;
        this.sourceLeft = pointLeft;
        this.sourceRight = pointRight;
        this.sourceExtensionLeft = pointExtensionLeft;
        this.sourceExtensionRight = pointExtensionRight;

        SetUp(character);
    }

    public void SetUp(Characters character)
    {
        if (!isServer)
        {
            Debug.Log("is not server, do not spawn");
            return;
        }

        // Only the mask and body depend on the character; the hands and extensions come from the
        // same prefabs for every character.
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
        left = Instantiate(handLeft);
        right = Instantiate(handRight);
        // The one extension prefab is instantiated twice so each controller gets its own copy, and
        // each copy is bound to its own source below.
        extensionLeft = Instantiate(extension);
        extensionRight = Instantiate(extension);

        // Each follower gets its source before it is spawned, so the object is already configured
        // when the server spawns it.
        mask.SetUp(sourceMask);
        body.SetUp(sourceBody);
        left.SetUp(sourceLeft);
        right.SetUp(sourceRight);

        extensionLeft.SetUp(sourceExtensionLeft);
        extensionRight.SetUp(sourceExtensionRight);

        NetworkServer.Spawn(mask.gameObject);
        NetworkServer.Spawn(body.gameObject);
        NetworkServer.Spawn(left.gameObject);
        NetworkServer.Spawn(right.gameObject);

        NetworkServer.Spawn(extensionLeft.gameObject);
        NetworkServer.Spawn(extensionRight.gameObject);

        currentCharacter = character;
        haveSetUp = true;
    }

    /// <summary>
    /// Returning false reports no dirty state, so this behaviour sends no data of its own;
    /// OnDeserialize likewise reads nothing.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return false;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {

    }

}
