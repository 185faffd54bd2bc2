/*
 * Controls the client's exit button and two slide-in prompts, one for exiting and one for server
 * errors, with at most one prompt open at a time. The exit button stays hidden until the client
 * menu reports a successful connection. Escape opens the exit prompt or closes it, and a click
 * outside an open exit prompt also closes it. Confirming exit resets the multiplayer game when
 * connected and otherwise quits the application. Closing a prompt animates it out in a coroutine,
 * which clears the active state only when the animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class scr_clientCompanionUI : MonoBehaviour
{
    public scr_tweenCanvasElement promptExit, promptServer, exitButtonTween;

    private enum Prompt { NONE, EXIT, SERVER }
    /// <summary>
    /// NONE means no prompt is open, or a closing prompt has finished its animation.
    /// </summary>
    private Prompt activePrompt;
    private scr_tweenCanvasElement activePromptRect;
    private scr_clientMenuHandler clientMenu;
    private scr_multiplayerClient multiplayerClient;

    private Button exitButton;
    /// <summary>
    /// Set while HideActivePrompt runs, so a second close request cannot start another coroutine.
    /// </summary>
    private bool deactivatingPrompt;
    private bool haveConnectedToGame;

    void Start()
    {
        clientMenu = FindObjectOfType<scr_clientMenuHandler>();
        multiplayerClient = FindObjectOfType<scr_multiplayerClient>();

        exitButton = exitButtonTween.GetComponent<Button>();
        exitButton.enabled = false;
        // Starts at zero scale so ShowExitButton can tween it up to full size.
        exitButtonTween.RectTransform.localScale = Vector3.zero;
        clientMenu.OnMenuSuccessfullyConnected += OnConnectedToGame;
    }

    private void OnConnectedToGame()
    {
        haveConnectedToGame = true;
        ShowExitButton();
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(activePrompt == Prompt.NONE)
            {
                ExitButtonPressed();
            }
            else if(activePrompt == Prompt.EXIT)
            {
                // Only the exit prompt reacts to Escape; the server prompt stays open.
                DeactivatePrompt();
                ShowExitButton();
            }
        }

        // activePromptRect is cleared as soon as closing starts, so the outside-click check is
        // skipped during the hide animation.
        if(activePromptRect != null)
        {
            if(activePrompt == Prompt.EXIT)
            {
                if (Input.GetMouseButtonDown(0) && !RectTransformUtility.RectangleContainsScreenPoint(activePromptRect.RectTransform, Input.mousePosition))
                {
                    DeactivatePrompt();
                    if (haveConnectedToGame) ShowExitButton();
                    return;
                }
            }
        }
    }

    public void OnExitConfirmed()
    {
        if (haveConnectedToGame)
        {
            multiplayerClient.ResetGame();
            // Clears a stored server-error flag by setting it to 0.
            PlayerPrefs.SetInt("PuppetFever-server-error", 0);
        }
        else
        {
            Application.Quit();
        }
    }

    public void ExitButtonPressed()
    {
        if (activePrompt != Prompt.NONE) return;

        ActivatePrompt(Prompt.EXIT);
        HideExitButton();
    }

    public void ShowServerErrorPrompt()
    {
        if (activePrompt != Prompt.NONE) return;

        ActivatePrompt(Prompt.SERVER);
        HideExitButton();
    }

    public void HideExitButton()
    {
        exitButton.enabled = false;
        exitButtonTween.ScaleTo(Vector3.zero, 0.2f, 0f, iTween.EaseType.easeInBack);
    }

    public void ShowExitButton()
    {
        if (!haveConnectedToGame) return;
        exitButton.enabled = true;
        exitButtonTween.ScaleTo(Vector3.one, 0.2f, 0f, iTween.EaseType.easeOutBack);
    }

    private void ActivatePrompt(Prompt prompt)
    {
        // Refuses to open over another prompt. activePrompt returns to NONE only after the hide
        // coroutine ends, so opening during the hide animation is also refused.
        if (activePrompt != Prompt.NONE && prompt != Prompt.NONE) return;
        activePrompt = prompt;

        switch(prompt)
        {
            case Prompt.EXIT:
                activePromptRect = promptExit;
                break;
            case Prompt.SERVER:
                activePromptRect = promptServer;
                break;
        }

        activePromptRect.gameObject.SetActive(true);
        // Placed 50 units above centre and tweened down to the centre over 0.5 seconds;
        // HideActivePrompt reverses this move.
        activePromptRect.RectTransform.anchoredPosition = new Vector3(0f, 50f, 0f);
        activePromptRect.MoveTo(new Vector2(0f, 0f), 0.5f, 0f, iTween.EaseType.easeOutBack);
    }

    public void DeactivatePrompt()
    {
        if (activePrompt == Prompt.NONE || deactivatingPrompt) return;

        // StartCoroutine runs the coroutine up to its first yield right away, so it has already
        // captured activePromptRect before the next line clears it.
        StartCoroutine(HideActivePrompt());
        activePromptRect = null;
    }

    private IEnumerator HideActivePrompt()
    {
        deactivatingPrompt = true;

        scr_tweenCanvasElement prompt = activePromptRect;
        prompt.MoveTo(new Vector2(0f, 50f), 0.3f, 0f, iTween.EaseType.easeOutSine);

        // Waits 0.25 seconds, a little less than the 0.3-second tween, before deactivating the
        // object.
        yield return new WaitForSeconds(0.25f);

        prompt.gameObject.SetActive(false);
        activePrompt = Prompt.NONE;
        deactivatingPrompt = false;
    }
}
