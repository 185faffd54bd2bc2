using UnityEngine;

// The companion app (s_companion): its menu (welcome, server list, pop-ups) and its game (scr_multiplayerClient, scr_clientCompanionUI).
public static class CompanionScene
{
    public const string NAME = "s_companion";

    public static void Build()
    {
    }
}
