/*
 * Works as a NetworkDiscovery client. Start begins listening, and each broadcast from a new
 * address becomes a ServerData and a room button stacked down the list. Each button is given its
 * room's id and this list, and SelectedRoom and ConnectToRoom take that id. A room's id is its
 * index in rooms, so rooms and roomButtons stay in step and Refresh clears them together.
 * ConnectToRoom stops listening, shows the prompt and starts a NetworkManager client at the room's
 * address. The one connection result from scr_puppetFeverNetwork then hides the prompt and raises
 * the success or failure event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

// The phone's list of rooms: listens for the hosts' broadcasts, shows a button for each room heard,
// and connects to the chosen one.
public class scr_clientServerList : NetworkDiscovery
{
    public struct ServerData
    {
        public int id;
        public string address;
        public string roomName;
        public GameModes gameMode;
        public string deviceName;
    }

    public event Action OnRefreshed;
    public event Action<ServerData> OnSelectedServer;
    public event Action OnSuccessToConnect;
    public event Action OnFailedToConnect;

    public scr_serverListRoomButton roomButtonPrefab;
    public RectTransform roomList;
    public scr_serverListPrompt connectingPrompt;
    public float roomSpacing = 12f;

    private List<ServerData> rooms = new List<ServerData>();
    private List<scr_serverListRoomButton> roomButtons = new List<scr_serverListRoomButton>();
    private scr_serverListRoomButton selectedButton;
    private bool isConnecting;

    private void Start()
    {
        Refresh();
    }

    // Forgets the rooms heard so far and listens again.
    public void Refresh()
    {
        for (int i = 0; i < roomButtons.Count; i++)
        {
            Destroy(roomButtons[i].gameObject);
        }
        roomButtons.Clear();
        rooms.Clear();
        selectedButton = null;

        // Discovery is started only when it is not already listening, so a refresh while running
        // just empties the list and keeps listening.
        if (!running)
        {
            Initialize();
            StartAsClient();
        }

        if (OnRefreshed != null)
            OnRefreshed();
    }

    // A host's broadcast: its data is the length (three digits) then "room name,game mode,device name".
    public override void OnReceivedBroadcast(string fromAddress, string data)
    {
        // While a connection is under way, no new rooms are added.
        if (isConnecting)
            return;

        // One room per address: repeated broadcasts from a host that is already listed are
        // ignored, so its button is not duplicated.
        for (int i = 0; i < rooms.Count; i++)
        {
            if (rooms[i].address == fromAddress)
                return;
        }

        // For example, "015Room 1,0,Tablet" has length 15, so the text is "Room 1,0,Tablet" and
        // gives the room "Room 1", mode 0 (PUPPET_FEVER) and the device "Tablet".
        int length = int.Parse(data.Substring(0, 3));
        string[] parts = data.Substring(3, length).Split(',');

        // The id is rooms.Count taken before Add, so it equals the room's index in rooms.
        ServerData server = new ServerData
        {
            id = rooms.Count,
            address = fromAddress,
            roomName = parts[0],
            gameMode = (GameModes)int.Parse(parts[1]),
            deviceName = parts[2]
        };
        rooms.Add(server);

        scr_serverListRoomButton button = Instantiate(roomButtonPrefab, roomList);
        button.gameObject.SetActive(true);
        button.SetUp(server.roomName, GameModeName(server.gameMode), server.deviceName, server.id, this);
        // Buttons stack downward by id. With the default spacing of 12, id 0 sits at y 0 and id 2
        // at y -24.
        button.GetTransform().anchoredPosition = new Vector2(0f, -server.id * roomSpacing);
        roomButtons.Add(button);
    }

    public void SelectedRoom(int id, scr_serverListRoomButton button)
    {
        if (isConnecting)
            return;

        // Only one button shows as selected: the previous one is deselected unless the same button
        // is picked again.
        if (selectedButton != null && selectedButton != button)
            selectedButton.Deselect();

        selectedButton = button;
        button.Select();

        if (OnSelectedServer != null)
            OnSelectedServer(rooms[id]);
    }

    public void ConnectToRoom(int id)
    {
        isConnecting = true;
        StopBroadcast();
        connectingPrompt.Activate();

        // The handler is subscribed before the client starts, so it is in place for the result;
        // OnConnectionResult unsubscribes, so each attempt handles one result.
        scr_puppetFeverNetwork.Instance.eventClientConnectionResult += OnConnectionResult;
        NetworkManager.singleton.networkAddress = rooms[id].address;
        NetworkManager.singleton.StartClient();
    }

    private void OnConnectionResult(scr_puppetFeverNetwork.ConnectionResult result)
    {
        scr_puppetFeverNetwork.Instance.eventClientConnectionResult -= OnConnectionResult;
        isConnecting = false;
        connectingPrompt.DeActivate(true);

        if (result == scr_puppetFeverNetwork.ConnectionResult.SUCCESS)
        {
            if (OnSuccessToConnect != null)
                OnSuccessToConnect();
        }
        else if (OnFailedToConnect != null)
        {
            OnFailedToConnect();
        }
    }

    /// <summary>
    /// Any mode other than HANGMAN or STUDIO is shown as Puppet Fever.
    /// </summary>
    private static string GameModeName(GameModes mode)
    {
        switch (mode)
        {
            case GameModes.HANGMAN: return "Time Attack";
            case GameModes.STUDIO: return "Studio";
            default: return "Puppet Fever";
        }
    }
}
