using UnityEngine;

// The main menu (s_menu).
public static class MenuScene
{
    public const string NAME = "s_menu";

    public static void Build()
    {
    }
}
