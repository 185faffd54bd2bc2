/*
 * Server-list screen. Initialize hooks the server list's selection, refresh, failure and success
 * events. Picking a server reveals the connect button. DoConnection asks the list to join the
 * chosen room and hides the controls; they return if the join fails, and on success the handler's
 * ConnectedToGame takes over. The screen also opens and closes the troubleshooting pop-up, tracked
 * by popupIsActive.
 */
using Cyrobex.Multiplayer;
using UnityEngine;

public class scr_clientMenuServer : scr_clientBaseMenu
{
    public scr_clientMenuPopUp troubleshootingPopUp;
    public scr_clientServerList serverList;
    public GameObject helpObject;

    [Header("Server Selection")]
    public GameObject serverConnectButton;
    public GameObject serverListObject;

    private bool popupIsActive;

    private scr_clientServerList.ServerData selectedServer;
    private bool haveServerSelected;

    public override void Initialize(scr_clientMenuHandler menuParent)
    {
        base.Initialize(menuParent);

        serverList.OnSelectedServer += OnServerSelectedRoom;
        serverList.OnRefreshed += OnServerRefreshed;
        serverList.OnFailedToConnect += OnServerFailedToConnect;
        serverList.OnSuccessToConnect += OnServerSuccessToConnect;
    }

    private void OnServerRefreshed()
    {
        serverConnectButton.SetActive(false);
    }

    /// <summary>
    /// Stores the picked server so DoConnection can use its id.
    /// </summary>
    private void OnServerSelectedRoom(scr_clientServerList.ServerData serverData)
    {
        selectedServer = serverData;
        haveServerSelected = true;
        SetUpSelectedServer();
    }

    private void SetUpSelectedServer()
    {
        // The pop-in plays only while the button is hidden. Picking another server while the
        // button shows just replaces selectedServer.
        if (!serverConnectButton.activeInHierarchy)
        {
            serverConnectButton.SetActive(true);
            iTween.ScaleFrom(serverConnectButton.gameObject, iTween.Hash(
                "scale", serverConnectButton.transform.localScale + serverConnectButton.transform.localScale * (5f / 100f),
                "time", 0.3f,
                "easetype", iTween.EaseType.easeOutBack
            ));
        }
    }

    private void OnServerFailedToConnect()
    {
        // After a failed join, the list is refreshed and the help and list views are shown again
        // with the pop-in effect.
        serverList.Refresh();
        ActivateEverything();
    }

    private void ActivateEverything()
    {
        helpObject.SetActive(true);
        iTween.ScaleFrom(helpObject.gameObject, iTween.Hash(
            "scale", helpObject.transform.localScale + helpObject.transform.localScale * (5f / 100f),
            "time", 0.3f,
            "delay", UnityEngine.Random.Range(0.01f, 0.1f),
            "easetype", iTween.EaseType.easeOutBack
        ));

        serverListObject.SetActive(true);

        iTween.ScaleFrom(serverListObject.gameObject, iTween.Hash(
            "scale", serverListObject.transform.localScale + serverListObject.transform.localScale * (5f / 100f),
            "time", 0.3f,
            "delay", UnityEngine.Random.Range(0.01f, 0.1f),
            "easetype", iTween.EaseType.easeOutBack
        ));
    }

    private void OnServerSuccessToConnect()
    {
        menuHandler.ConnectedToGame();
    }

    /// <summary>
    /// The button, help and list are hidden while the join is pending. ActivateEverything brings
    /// the help and list back if the join fails.
    /// </summary>
    public void DoConnection()
    {
        serverList.ConnectToRoom(selectedServer.id);
        serverConnectButton.SetActive(false);
        helpObject.SetActive(false);
        serverListObject.SetActive(false);
    }

    /// <summary>
    /// popupIsActive turns repeated open or close calls into no-ops, so each sound plays once per
    /// change.
    /// </summary>
    public void ActivateTroubleshootPopUp()
    {
        if (popupIsActive)
        {
            return;
        }

        scr_soundhandlerMP.Instance.PlayInterfaceMenuOpen();
        troubleshootingPopUp.gameObject.SetActive(true);
        troubleshootingPopUp.OnActivate();
        popupIsActive = true;
    }

    public void DeactivatePopUp()
    {
        if (!popupIsActive)
        {
            return;
        }

        scr_soundhandlerMP.Instance.PlayInterfaceMenuClose();
        troubleshootingPopUp.OnDeactivate();
        troubleshootingPopUp.gameObject.SetActive(false);
        popupIsActive = false;
    }
}
