using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// RemoteInputManager
/// Handles routing of input data and commands between local and remote input
/// mechanisms.
/// </summary>
public sealed class RemoteInputManager : MonoBehaviour
{
	private List<RemoteInputSource>	remoteInputs = new List<RemoteInputSource>();

	// Convient access to a RemoteInput, until we have an "active" RemoteInput selected
	private RemoteInputSource firstRemoteInput;

	// User-settings
	public bool			autoConnect = true;			// Automatically become a client or server

	public bool			isClient = true;			// If false, will act as server
	public string		serverIP;					// IP of the server to connect to
	public int			serverPort = 25000;			// Port of the server to connect to

	public GUIText		guiTextOutput;				// Provide output about main activities
	public GameObject 	remoteInputSourcePrefab;	// Network object for instantiate of aother RemoteInputSource

	public static 	RemoteInputManager instance { get; private set; }	// There can be only one!
	public 			RemoteInputSource localSource { get; private set; }	// Source for the local device

	private bool _isNetworkConnected;
	public bool isNetworkConnected { get { return _isNetworkConnected; } }
	
	private int _numConnected;
	public int numConnected { get { return _numConnected; } }

	/// <summary>
	/// Prefers the first registered remote source; falls back to the local device's source while no
	/// remote one exists.
	/// </summary>
	public RemoteInputSource primarySource { get { return !firstRemoteInput ? localSource : firstRemoteInput; } } 

	public void Awake()
	{
		// Complete singleton manager pattern
		var existingManager = GameObject.Find("RemoteInputManager");
		Debug.Log("existingManager==null: " + (existingManager == null));

		// A second manager, for example from reloading a scene that contains one, destroys itself
		// so the existing instance keeps its sources and connection.
		if (instance) {
			Destroy(gameObject);
			return;
		}
		instance = this;

		// Don't destoy the manager, nor the sources it manages
		DontDestroyOnLoad(this);
		DontDestroyOnLoad(gameObject);

		// Create a source for ourselves
		var inputGO = (GameObject)GameObject.Instantiate(remoteInputSourcePrefab, Vector3.zero, Quaternion.identity);
		localSource = inputGO.GetComponent<RemoteInputSource>();
	}

	public void Start()
	{
		guiTextOutput.text = string.Empty;

		// Optionally start connection automatically
		if (autoConnect)
		{
			var netErr = Connect();

			if (netErr != NetworkConnectionError.NoError)
			{
				string errString;
				if (isClient)
					errString = "Couldn't connect to server: " + netErr;
				else
					errString = "Couldn't start server: " + netErr;

				if (guiTextOutput)
					guiTextOutput.text += errString;

				// Throwing after writing the message leaves the on-screen error in place while
				// still stopping Start.
				throw new Exception(errString);
			}
		}
	}

	/// <summary>
	/// Connect and optionally open the server for connections.
	/// Returns an error code if there's a problem.
	/// </summary>
	public NetworkConnectionError Connect()
	{
		if (isClient)
		{
			Debug.Log("RemoteInputManager.Connect: Client");

			var err = Network.Connect(serverIP, serverPort);
			if (err != NetworkConnectionError.NoError)
				return err;
		}
		else
		{
			Debug.Log("RemoteInputManager.Connect: Server");

			// Accepts up to 32 connections; the final false disables NAT punchthrough.
			var err = Network.InitializeServer(32, serverPort, false);
			if (err != NetworkConnectionError.NoError)
				return err;
		}

		return NetworkConnectionError.NoError;
	}
	
	public void RegisterSource(RemoteInputSource ri)
	{
		// Unity's instantiation fires off two remote OnNetworkInstantiate events
		// sometimes. I don't know why this is.
		// Ignore repeated source instantiations.

		if (!ri)					return;
		// Duplicate registrations are dropped so the count and the first-source choice are not
		// skewed.
		if (remoteInputs.Contains(ri)) 	return;

		// Yay new source!
		remoteInputs.Add(ri);
		// Only the first arrival becomes primary; later sources are kept but not selected.
		if (remoteInputs.Count == 1)
			firstRemoteInput = ri;

		guiTextOutput.text += "numRI: " + remoteInputs.Count + "\n";
	}

	private bool UnregisterSource(RemoteInputSource ri)
	{
		var rval = remoteInputs.Remove(ri);
		// Recomputed after removal so the primary falls back to the oldest remaining source, or to
		// null and thus the local source.
		firstRemoteInput = FindFirstRemoteInput();
		return rval;
	}

	/// <summary>
	/// Provides the first registered RemoteInput source, or null if we've
	/// not received/found any remote inputs.
	/// </summary>
	public RemoteInputSource GetRemoteInput()
	{
		return firstRemoteInput;
	}

	private RemoteInputSource FindFirstRemoteInput()
	{
		// Returns the first element in list order, which is registration order.
		foreach (var ri in remoteInputs) 
			return ri;

		return null;
	}

	public RemoteInputSource[] GetRemoteInputs()
	{
		return remoteInputs.ToArray();
	}
	
	public void OnServerInitialized()
	{
		_isNetworkConnected = true;
		// The server counts clients from zero; OnPlayerConnected and OnPlayerDisconnected adjust
		// it.
		_numConnected = 0;

		// Create a local source to give data input
		Network.Instantiate(remoteInputSourcePrefab, Vector3.zero, Quaternion.identity, 0);

		var s = "Server started on:\n" 
			+ "  " + Network.player.ipAddress 
			+ ":" + Network.player.port;
		Debug.Log(s);
		guiTextOutput.text += s + "\n";
	}
	
	public void OnConnectedToServer()
	{
		_isNetworkConnected = true;
		// A client only ever has the one server connection.
		_numConnected = 1;

		Debug.Log("Connected to Server");
		guiTextOutput.text += "Connected to Server\n";
	}
	
	public void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		_isNetworkConnected = false;
		_numConnected = 0;

		// The server's sources left with it; RemoteInput goes back to the local source.
		foreach (var ri in GetRemoteInputs())
			UnregisterSource(ri);
	}
	
	public void OnPlayerConnected(NetworkPlayer player)
	{
		_numConnected++;
		guiTextOutput.text += "numConnected: " + numConnected + "\n";
	}
	
	public void OnPlayerDisconnected(NetworkPlayer player)
	{
		// Assumes each disconnect matches an earlier connect; otherwise the count could go
		// negative.
		_numConnected--;
		guiTextOutput.text += "numConnected: " + numConnected + "\n";
	}
}
