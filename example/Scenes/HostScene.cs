using UnityEngine;

// The game scene of the VR game (s_multiplayer_network): the host of every mode; its mode comes from PlayerPrefs.
public static class HostScene
{
    public const string NAME = "s_multiplayer_network";

    public static void Build()
    {
        Stage.Build();
        HostSceneTimeAttack.Build();
        HostSceneStudio.Build();
    }
}
