using UnityEngine;

// Makes the puppet master's rig (head, hands, screen fade) at the place the scene gives.
public class scr_createRig : MonoBehaviour
{
    private const string RIG_PREFAB = "PuppetMasterRig";

    public Vector3 position;
    public Vector3 euler;

    public scr_puppetMasterRig CreateRig()
    {
        scr_puppetMasterRig rigPrefab = Resources.Load<scr_puppetMasterRig>(RIG_PREFAB);
        return Instantiate(rigPrefab, position, Quaternion.Euler(euler));
    }
}
