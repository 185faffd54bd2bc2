using UnityEngine;
using UnityEngine.SceneManagement;

// The scene table: what each of the game's scenes holds at its start (the roots that its scripts
// find and the objects that its code places). The loader fills every other inspector reference.
public static class SceneTable
{
    public const string START = "s_start";

    public static void Register()
    {
        SceneManager.RegisterScene(START, BuildStart);
        SceneManager.RegisterScene(MenuScene.NAME, MenuScene.Build);
        SceneManager.RegisterScene(HostScene.NAME, HostScene.Build);
        SceneManager.RegisterScene(PuppetTestScene.NAME, PuppetTestScene.Build);
        SceneManager.RegisterScene(CompanionScene.NAME, CompanionScene.Build);
    }

    // The start scene: the XR set-up with its splash and the two logos.
    static void BuildStart()
    {
        scr_splash splash = new GameObject("Splash").AddComponent<scr_splash>();
        splash.logoEvtefen = Inactive("logoEvtefen");
        splash.logoDorlenor = Inactive("logoDorlenor");
        new GameObject("XRSetUp").AddComponent<scr_xrSetUp>().splash = splash;
    }

    public static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }
}
