using UnityEngine;

// What the game scene holds for the Studio.
public static class HostSceneStudio
{
    public static void Build()
    {
    }
}
