/*
 * Transmits the host's rig using NetworkTransform. SetUp runs only when this object is both the
 * local player and the server: it stores four source transforms, then instantiates and spawns a
 * mask, a body and two hand copies. From then on, Update on the local player calls
 * CmdPositionSynch every frame. On the server, that command copies each source's world position
 * and local rotation onto its spawned copy. Serialization is left to NetworkTransform.
 */
using UnityEngine;
using UnityEngine.Networking;

public class scr_networkRigTransmitter : NetworkTransform
{
    //note: dont share the work, duplicate it. otherwise synch issues

    public Transform mask;
    public Transform body;
    public Transform left;
    public Transform right;

    bool haveSetUp;
    Transform spawnedMask;
    Transform spawnedBody;
    Transform spawnedLeft;
    Transform spawnedRight;

    Transform sourceHead;
    Transform sourceBody;
    Transform sourceLeft;
    Transform sourceRight;

    public void SetUp(
        Transform pointHead, Transform pointBody, Transform pointLeft, Transform pointRight
    )
    {
        if (!this.isLocalPlayer || !this.isServer)
            return;
        //spawn

        sourceHead = pointHead;
        sourceBody = pointBody;
        sourceLeft = pointLeft;
        sourceRight = pointRight;

        spawnedMask = Instantiate(mask);
        spawnedBody = Instantiate(body);
        spawnedLeft = Instantiate(left);
        spawnedRight = Instantiate(right);

        NetworkServer.Spawn(spawnedMask.gameObject);
        NetworkServer.Spawn(spawnedBody.gameObject);
        NetworkServer.Spawn(spawnedLeft.gameObject);
        NetworkServer.Spawn(spawnedRight.gameObject);
        haveSetUp = true;
    }

    private void Update()
    {
        // haveSetUp gates the command, so the spawned and source fields are filled before
        // CmdPositionSynch reads them.
        if (!this.isLocalPlayer || !haveSetUp)
            return;

        //update transforms
        CmdPositionSynch();
    }

    [Command]
    void CmdPositionSynch()
    {
        // Position is copied in world space but rotation as localRotation. The copy therefore
        // takes the source's rotation relative to the source's own parent.
        spawnedMask.position = sourceHead.position;
        spawnedMask.localRotation = sourceHead.localRotation;

        spawnedBody.position = sourceBody.position;
        spawnedBody.localRotation = sourceBody.localRotation;

        spawnedLeft.position = sourceLeft.position;
        spawnedLeft.localRotation = sourceLeft.localRotation;

        spawnedRight.position = sourceRight.position;
        spawnedRight.localRotation = sourceRight.localRotation;
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        //none
        return base.OnSerialize(writer, forceAll);
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }

}
