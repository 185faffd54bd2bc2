using UnityEngine;
using UnityEngine.UI;

// What the game scene holds for Time Attack (hangman): the confetti cannons, the victory camera's music,
// and the parts of the prefabs that the hangman states load (letter tiles, skip and correct buttons, final score).
public static class HostSceneTimeAttack
{
    public static void Build()
    {
        new GameObject("ConfettiCannon-01").AddComponent<ParticleSystem>();
        new GameObject("ConfettiCannon-02").AddComponent<ParticleSystem>();

        scr_multiplayer mp = Object.FindObjectOfType<scr_multiplayer>();
        if (mp.victoryCamera == null)
        {
            mp.victoryCamera = new GameObject("VictoryCamera").AddComponent<Camera>();
        }
        Part<OVRScreenFade>(mp.victoryCamera.gameObject);
        Child(mp.victoryCamera.transform, "VictoryFanfare").AddComponent<AudioSource>();
        Child(mp.victoryCamera.transform, "VictoryLoop").AddComponent<AudioSource>();

        // A letter tile: its background, its letter and its tweens.
        GameObject tile = Resources.Load<scr_hangmanUiVR>("Puppet Master Hangman UI").letterTileObject.gameObject;
        Part<RectTransform>(tile);
        Part<Image>(tile);
        Part<Text>(tile);
        Part<scr_tweenCanvasElement>(tile);

        Button("Hangman-Reroll/Reroll", Resources.Load<GameObject>("Hangman-Reroll"));
        Button("HangmanCorrectButton/Correct", Resources.Load<GameObject>("HangmanCorrectButton"));
        Button("HangmanExitButton", null);
        Button("HangmanReplayButton", null);
        scr_hangmanFinalScore score = Resources.Load<scr_hangmanFinalScore>("Hangman Score");
        score.numbers = new Sprite[10];
        Part<RectTransform>(score.scoreOne.gameObject);
    }

    // A button prefab that the right controller can point at; given a parent prefab, it is that prefab's child.
    static void Button(string path, GameObject parent)
    {
        scr_button button = Resources.Load<scr_button>(path);
        if (parent != null)
        {
            button.transform.SetParent(parent.transform, false);
        }
        Part<BoxCollider>(button.gameObject).size = new Vector3(0.2f, 0.1f, 0.05f);
    }

    public static GameObject Child(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    // The component of the object, added if it has none (the loaded prefabs are kept from one load of the scene to the next).
    public static T Part<T>(GameObject go) where T : Component
    {
        T part = go.GetComponent<T>();
        return part != null ? part : go.AddComponent<T>();
    }
}
