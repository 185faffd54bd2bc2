/*
 * NetworkManager subclass that publishes itself as Instance in Start, adjusts the connection
 * settings, and starts hosting either plainly or with a LAN discovery broadcast. Each way of
 * starting creates a fresh ID tracker and spawns a puppet manager and a theater background on the
 * server. Connection callbacks pass through to base behaviour and are relayed to events.
 * GetNewObjectID relies on the tracker, so it works only after hosting has started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class scr_puppetFeverNetwork : NetworkManager
{
	public enum ConnectionResult { FAILED, SUCCESS }

	// GENERAL
	private static scr_puppetFeverNetwork instance = null;
	public static scr_puppetFeverNetwork Instance { get{ return instance; } }

	// ACTIONS
	public event Action<ConnectionResult> eventClientConnectionResult;
	public event Action eventClientDisconnect;
	public event Action<NetworkConnection> eventPlayerConnectedToServer;

	public event Action eventPlayerAdded;

	// NETWORK
	public NetworkDiscovery discovery;

	public scr_networkPuppetTest2 puppet;
	public scr_networkPuppetManager puppetManager;
	public scr_theaterBackground theaterBackground;

	private bool havePlayer = false;

	private bool isBroadcasting 	= false;
	private scr_networkID idTracker;

	private void Start()
	{
		instance = this;

		// The timeout is in milliseconds, giving peers 120 seconds before a disconnect.
		connectionConfig.DisconnectTimeout = 120 * 1000;
		connectionConfig.NetworkDropThreshold = 85;
		connectionConfig.OverflowDropThreshold = 85;
		connectionConfig.PingTimeout = 1000;
	}

	private void OnDestroy ()
	{
		if(IsClientConnected())
			client.Disconnect();
		
		NetworkManager.Shutdown();
	}

	/// <summary>
	/// Uses the tuned config and the given maximum connection count, and sets up no discovery
	/// broadcast.
	/// </summary>
	public void StartHosting (int connections)
	{
		StartHost(connectionConfig, connections);
		idTracker 					= new scr_networkID();
		scr_networkPuppetManager tmpPuppetManager = Instantiate(puppetManager);
		NetworkServer.Spawn(tmpPuppetManager.gameObject);

		scr_theaterBackground theaterBg = Instantiate(theaterBackground, new Vector3(0, 0.266f, 6.63f), Quaternion.Euler(0f, 180f, 0f));
		NetworkServer.Spawn(theaterBg.gameObject);
	}

	public void StartHostingAndDiscovery ()
	{
		StartHost();
		string addData = string.Empty;
		if(OculusData.Instance.HaveUserData())
		{
			addData = OculusData.Instance.GetUsername();
		}
		else
		{
			addData = "Puppet Fever";
		}
		// The stored mode defaults to 0 and goes out as its integer value.
		GameModes mode 		= (GameModes)PlayerPrefs.GetInt("PuppetFever-mode", 0);
		addData 			+= "," + (int)mode + "," + PuppetFeverVR.DeviceName;
		discovery.Initialize();
		// Prefixes the payload with its length padded to at least three digits; with no user data
		// and a device name of Dev, Puppet Fever,0,Dev is 18 characters and becomes 018Puppet
		// Fever,0,Dev.
		addData 			= addData.Length.ToString("000") + addData;
		discovery.broadcastData = addData;
		discovery.StartAsServer();
		idTracker 			= new scr_networkID();
		scr_networkPuppetManager tmpPuppetManager = Instantiate(puppetManager);
		NetworkServer.Spawn(tmpPuppetManager.gameObject);
		scr_theaterBackground theaterBg = Instantiate(theaterBackground, new Vector3(0, 0.266f, 6.63f), Quaternion.Euler(0f, 180f, 0f));
		NetworkServer.Spawn(theaterBg.gameObject);
		
		isBroadcasting 		= true;
	}

	/// <summary>
	/// Retries StartAsServer until discovery reports running, stopping the broadcast and waiting a
	/// frame before and after each failed attempt, then spawns the same server objects as the other
	/// hosting paths.
	/// </summary>
	private IEnumerator DoTryToStart (string roomName)
	{
		while(!discovery.running)
		{
			discovery.broadcastData = roomName;
			discovery.StartAsServer();
			if(!discovery.running)
			{
				yield return null;
				discovery.StopBroadcast();
				yield return null;
			}
		}

		idTracker 			= new scr_networkID();
		scr_networkPuppetManager tmpPuppetManager = Instantiate(puppetManager);
		NetworkServer.Spawn(tmpPuppetManager.gameObject);
		scr_theaterBackground theaterBg = Instantiate(theaterBackground, new Vector3(0, 0.266f, 6.63f), Quaternion.Euler(0f, 180f, 0f));
		NetworkServer.Spawn(theaterBg.gameObject);
		
		isBroadcasting 		= true;
	}

	public void StopBroadcasting ()
	{
		discovery.StopBroadcast();
		isBroadcasting 		= false;
	}

	public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
	{
		// Only the first request reaches the base method and raises eventPlayerAdded; the flag is
		// never reset here, so later requests add no player.
		if(!havePlayer)
		{								
			base.OnServerAddPlayer(conn, playerControllerId);
			havePlayer = true;
			
			if(eventPlayerAdded != null)
				eventPlayerAdded();
		}
	}

	public override void OnClientConnect (NetworkConnection connection)
	{
		base.OnClientConnect(connection);
		if(eventClientConnectionResult != null)
			eventClientConnectionResult(ConnectionResult.SUCCESS);
	}

	public override void OnClientDisconnect (NetworkConnection connection)
	{
		Debug.Log("Client disconnected");
		// A non-OK error on disconnect leaves a flag in PlayerPrefs for other code to read.
		if(connection.lastError != NetworkError.Ok)
			PlayerPrefs.SetInt("PuppetFever-server-error", 1);
		// A disconnect also reports FAILED, so code still waiting for a connection result is
		// released.
		if(eventClientConnectionResult != null)
			eventClientConnectionResult(ConnectionResult.FAILED);
		if(eventClientDisconnect != null)
			eventClientDisconnect();
		base.OnClientDisconnect(connection);
	}

	public override void OnServerDisconnect (NetworkConnection connection)
	{
		Debug.Log("Server disconnected");
		if(connection.lastError != NetworkError.Ok)
			PlayerPrefs.SetInt("PuppetFever-server-error", 1);
		// The server-side disconnect raises the same event that clients use.
		if(eventClientDisconnect != null)
			eventClientDisconnect();
		base.OnServerDisconnect(connection);
	}

	public override void OnServerConnect (NetworkConnection conn)
	{
		base.OnServerConnect(conn);
		if(eventPlayerConnectedToServer != null)
			eventPlayerConnectedToServer(conn);
	}

	/////// GAMEPLAY

	public void CreatePuppet (int id, Transform parent, scr_puppet owner, bool isCopy = false)
	{
        // SetUp runs before Spawn, so the puppet is configured before it is spawned on the
        // network.
        scr_networkPuppetTest2 puppetInstance = Instantiate(puppet, parent.position, parent.rotation);
        puppetInstance.SetUp(id, parent, owner, isCopy);
        NetworkServer.Spawn(puppetInstance.gameObject);
    }

    public uint GetNewObjectID()
    {
    	// idTracker is null until one of the hosting methods has run.
    	return idTracker.GetID();
    }
}
