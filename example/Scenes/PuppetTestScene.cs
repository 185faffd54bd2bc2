using UnityEngine;

// The puppet test scene (scr_puppetTestScene): every puppet laid out and attached to each other, on the stage,
// with the puppet master's hands to act with them.
public static class PuppetTestScene
{
    public const string NAME = "s_puppetTest";

    public static void Build()
    {
        new GameObject("OculusHandler").AddComponent<scr_oculusHandler>();
        new GameObject("SoundHandler").AddComponent<scr_soundhandlerMP>();
        new GameObject("PuppetMasterRig").AddComponent<scr_puppetMasterRig>();
        scr_controlHandler hands = new GameObject("ControlHandler").AddComponent<scr_controlHandler>();
        hands.controllers = new scr_controller[] { Controller(Hand.LEFT, -0.2f), Controller(Hand.RIGHT, 0.2f) };

        // the test lays the puppets out from the origin: the stage stands there
        Stage.Build().position = Vector3.zero;
        scr_puppetTestScene test = new GameObject("PuppetTestScene").AddComponent<scr_puppetTestScene>();
        test.mainTestPuppet = Puppet("Knight");
        test.childTestPuppets = new PuppetData[] { Puppet("Crown") };
        test.childTestPuppetsBatchTwo = new PuppetData[] { Puppet("Sword") };
    }

    static PuppetData Puppet(string name)
    {
        return Resources.Load<PuppetData>("Puppets/" + name);
    }

    // A hand of the puppet master, in front of the stage, pointing at it.
    static scr_controller Controller(Hand hand, float x)
    {
        scr_controller controller = new GameObject(hand == Hand.LEFT ? "ControllerLeft" : "ControllerRight").AddComponent<scr_controller>();
        controller.handIndex = hand;
        controller.transform.position = new Vector3(x, 0f, -2f);
        controller.aimPoint = new GameObject("AimPoint").transform;
        controller.aimPoint.SetParent(controller.transform, false);
        controller.meshOculus = new GameObject("MeshOculus");
        controller.meshOculus.transform.SetParent(controller.transform, false);
        new GameObject("controller_ply", typeof(MeshRenderer)).transform.SetParent(controller.meshOculus.transform, false);
        return controller;
    }
}
