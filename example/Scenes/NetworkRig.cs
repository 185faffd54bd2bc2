using System.Collections.Generic;
using UnityEngine;

// The puppet master's rig for the phones (prefabs, the same names in both programs). The VR game's player prefab,
// scr_networkRigSynch_nst, spawns a networked part for the mask and the body of the character played, each hand and
// each controller's stick, which follow the puppet master's rig; the phone makes them from its own prefabs: the rig
// (scr_networkRig, on which its stage hand puts the costume) and the parts (hidden while the headset changes hands).
public static class NetworkRig
{
    const string RIG = "NetworkRig";
    static readonly string[] Characters = { "Wizard", "Sorcerer", "Bird", "Tiger", "Skeleton" };

    // The VR game's player prefab; the puppet master's hands are where his controllers are.
    public static GameObject Host(scr_controller left, scr_controller right)
    {
        scr_puppetMasterRig puppetMaster = Resources.Load<scr_puppetMasterRig>("PuppetMasterRig");
        puppetMaster.leftHand = left.transform;
        puppetMaster.rightHand = right.transform;
        GameObject prefab = Resources.Load<GameObject>(RIG);
        scr_networkRigSynch_nst rig = Need<scr_networkRigSynch_nst>(prefab);
        foreach (GameObject part in Parts())
        {
            typeof(scr_networkRigSynch_nst).GetField(part.name).SetValue(rig, part.GetComponent<scr_networkedFollow_nst>());
        }
        rig.extension = Need<scr_networkSynchScale>(Resources.Load<GameObject>(RIG + "/extension"));
        return prefab;
    }

    // The phone's prefabs of what the VR game spawns, and the stage hand.
    public static IEnumerable<GameObject> Phone()
    {
        new GameObject("StageHand").AddComponent<scr_networkStageHand>();
        List<GameObject> prefabs = new List<GameObject> { Resources.Load<scr_networkRig>(RIG).gameObject };
        prefabs.AddRange(Parts());
        prefabs.Add(Need<scr_networkSynchScale>(Resources.Load<GameObject>(RIG + "/extension")).gameObject);
        return prefabs;
    }

    // The parts of the body, named as the rig's fields that hold them.
    static List<GameObject> Parts()
    {
        List<GameObject> parts = new List<GameObject>();
        foreach (string character in Characters)
        {
            parts.Add(Part("mask" + character, scr_rigBodyParts.Part.MASK));
            parts.Add(Part("body" + character, scr_rigBodyParts.Part.BODY));
        }
        parts.Add(Part("handLeft", scr_rigBodyParts.Part.LEFT_HAND));
        parts.Add(Part("handRight", scr_rigBodyParts.Part.RIGHT_HAND));
        return parts;
    }

    static GameObject Part(string name, scr_rigBodyParts.Part kind)
    {
        GameObject part = Resources.Load<GameObject>(RIG + "/" + name);
        Need<scr_networkedFollow_nst>(part);
        Need<scr_rigBodyParts>(part).part = kind;
        if (kind == scr_rigBodyParts.Part.LEFT_HAND || kind == scr_rigBodyParts.Part.RIGHT_HAND)
        {
            Need<scr_controllerNetwork>(part);
        }
        return part;
    }

    static T Need<T>(GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        return component != null ? component : go.AddComponent<T>();
    }
}
