using UnityEngine;

// The puppet test scene (scr_puppetTestScene): every puppet laid out and attached to each other.
public static class PuppetTestScene
{
    public const string NAME = "s_puppetTest";

    public static void Build()
    {
    }
}
