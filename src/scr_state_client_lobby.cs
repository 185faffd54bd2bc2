/*
 * Phone side of the lobby: it keeps an avatar from the scene on the sofa for each player index the
 * host reports, until the game starts. Enter rebuilds the free avatars and asks the host for the
 * seats taken, then the host's add, remove and mask messages seat, free or refresh avatars through
 * SeatPlayer. The start message hands the seated avatars to the client and fires OnLobbyFinished,
 * after which CheckTransitions picks the next state by game mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class scr_state_client_lobby : scr_clientState
{
    private const short MSG_PHONE_IN_LOBBY = 2055;

    public event Action OnLobbyFinished;

    /// <summary>
    /// Avatars not yet given to a player; SeatPlayer hands out the first one, and a freed avatar
    /// goes to the end.
    /// </summary>
    private List<scr_networkPlayer> freePlayers;
    /// <summary>
    /// Player index from the host to its avatar; it is made once in the constructor, so seats
    /// outlive leaving and re-entering this state.
    /// </summary>
    private Dictionary<int, scr_networkPlayer> seatedPlayers;

    private string hostTypedName = string.Empty;
    private bool hostIsEnteringName;
    private bool gameStarted;

    public scr_state_client_lobby(scr_multiplayerClient client, int stateID) : base(client, stateID)
    {
        seatedPlayers = new Dictionary<int, scr_networkPlayer>();
    }

    public override void Enter()
    {
        base.Enter();

        gameStarted = false;

        //The avatars that can sit down on the sofa are in the scene.
        freePlayers = new List<scr_networkPlayer>(UnityEngine.Object.FindObjectsOfType<scr_networkPlayer>());
        // Sorting by object name gives a fixed hand-out order instead of whatever order
        // FindObjectsOfType returns.
        freePlayers.Sort((p1, p2) => p1.name.CompareTo(p2.name));

        // Avatars seated on an earlier visit are taken out, so no avatar is handed out twice.
        foreach (scr_networkPlayer seated in seatedPlayers.Values)
        {
            freePlayers.Remove(seated);
        }

        multiplayerClient.SetCamera(ClientCameras.LOBBY);
        scr_soundhandlerMP.Instance.musicLobby.Play();

        //Asks the host for the seats taken before this phone came in.
        NetworkManager.singleton.client.Send(MSG_PHONE_IN_LOBBY, new MsgEmpty());
    }

    public override int CheckTransitions()
    {
        if (gameStarted)
        {
            if (multiplayerClient.IsHangman())
            {
                return (int)ClientMultiplayerStates.HANGMAN_WORD;
            }

            if (multiplayerClient.IsStudio())
            {
                return (int)ClientMultiplayerStates.STUDIO;
            }

            return (int)ClientMultiplayerStates.SWITCH_STATE;
        }

        return base.CheckTransitions();
    }

    public override void Exit()
    {
        scr_soundhandlerMP.Instance.musicLobby.Stop();

        base.Exit();
    }

    private void SeatPlayer(MsgLobbyPlayer data)
    {
        scr_networkPlayer player;

        // A known index keeps its avatar, so a repeated add or a mask change only sets it up
        // again; a new index takes the first free avatar, and with none left the error is logged
        // and nothing changes.
        if (!seatedPlayers.TryGetValue(data.index, out player))
        {
            if (freePlayers.Count == 0)
            {
                Debug.LogError("The lobby has no avatar left for player " + data.index);
                return;
            }

            player = freePlayers[0];
            freePlayers.RemoveAt(0);
            seatedPlayers.Add(data.index, player);
        }

        // Index minus one, clamped into range: with 4 sofa spots, index 1 sits at spot 0, index 6
        // at spot 3 and index 0 also at spot 0.
        Transform sofaLocation = multiplayerClient.playerPositions[Mathf.Clamp(data.index - 1, 0, multiplayerClient.playerPositions.Length - 1)];
        player.SetUpPlayer(data.index, data.playerName, data.maskIndex, data.isBot, sofaLocation);
    }

    public void OnMsgHostStartEnteringName(NetworkMessage msg)
    {
        hostIsEnteringName = true;
        hostTypedName = string.Empty;
    }

    public void OnMsgHostUpdateName(NetworkMessage msg)
    {
        MsgLobbyPlayer data = msg.ReadMessage<MsgLobbyPlayer>();
        hostTypedName = data.playerName;
    }

    public void OnMsgHostCreatedName(NetworkMessage msg)
    {
        MsgLobbyPlayer data = msg.ReadMessage<MsgLobbyPlayer>();
        hostIsEnteringName = false;
        hostTypedName = data.playerName;

        Debug.Log("The puppet master made a name card: " + hostTypedName);
    }

    public void OnMsgHostAddedPlayer(NetworkMessage msg)
    {
        MsgLobbyPlayer data = msg.ReadMessage<MsgLobbyPlayer>();
        SeatPlayer(data);
        scr_soundhandlerMP.Instance.sndPlayerJoined.Play();
    }

    public void OnMsgHostRemovedPlayer(NetworkMessage msg)
    {
        MsgIndex data = msg.ReadMessage<MsgIndex>();
        scr_networkPlayer player;

        if (seatedPlayers.TryGetValue(data.index, out player))
        {
            player.Hide();
            seatedPlayers.Remove(data.index);
            freePlayers.Add(player);
            scr_soundhandlerMP.Instance.sndPlayerLeave.Play();
        }
    }

    public void OnMsgHostChangeMask(NetworkMessage msg)
    {
        MsgLobbyPlayer data = msg.ReadMessage<MsgLobbyPlayer>();

        // A mask change for an index that is not seated is ignored, so it cannot seat a new
        // avatar.
        if (seatedPlayers.ContainsKey(data.index))
        {
            SeatPlayer(data);
            scr_soundhandlerMP.Instance.sndMaskEquip.Play();
        }
    }

    public void OnMsgGameStarted(NetworkMessage msg)
    {
        // gameStarted is reset on Enter, so this guard adds the players and fires OnLobbyFinished
        // once per visit.
        if (gameStarted)
        {
            return;
        }

        scr_networkPlayer[] players = new scr_networkPlayer[seatedPlayers.Count];
        seatedPlayers.Values.CopyTo(players, 0);
        multiplayerClient.AddPlayers(players);

        gameStarted = true;
        scr_soundhandlerMP.Instance.NewGame();

        if (OnLobbyFinished != null)
        {
            OnLobbyFinished();
        }
    }

    //The host has sent the seats taken before this phone connected.
    public void OnMsgOK(NetworkMessage msg)
    {
        Debug.Log("Joined the lobby with " + seatedPlayers.Count + " players seated" + (hostIsEnteringName ? ", the puppet master is typing a name" : string.Empty));
    }
}
