using UnityEngine;
using UnityEngine.SceneManagement;

// The sphere around the player's head while a scene loads: fades the player's view out, then loads the scene.
public class scr_loadingSphere : MonoBehaviour
{
    private Transform player;
    private OVRScreenFade screenFade;
    private string sceneToLoad;
    private bool isLoading;

    public void SetUp(Transform thePlayer, OVRScreenFade theScreenFade)
    {
        player = thePlayer;
        screenFade = theScreenFade;
    }

    public void Initialize(string scene)
    {
        // A second call while a scene is already loading is ignored, so the first scene asked for
        // is the one loaded.
        if (isLoading)
            return;

        isLoading = true;
        sceneToLoad = scene;

        transform.position = player.position;
        screenFade.StartFadeOut(FadedOut);
    }

    private void LateUpdate()
    {
        // Follows the head every frame during the fade, since the player can still move before the
        // scene changes.
        if (isLoading)
            transform.position = player.position;
    }

    private void FadedOut()
    {
        SceneManager.LoadScene(sceneToLoad);
    }
}
