/*
 * Network manager with NAT traversal that republishes the engine's server, client, matchmaker and
 * facilitator callbacks as optional Action fields. On the server it tracks connections that have
 * added players in connList, clears the list when hosting starts or stops, and removes entries on
 * player removal or disconnect. Shortly after Start it uses InvokeManager to apply the debug HUD
 * setting and stop the matchmaker. Stopping the host sends the app back to the lobby.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using UnityEngine.Networking.Match;
using LitJson;

public class NetManager : NATTraversal.NetworkManager
{
    /// <summary>
    /// Each callback may be null, and every raise site in this class checks for a subscriber before
    /// invoking it.
    /// </summary>
    public System.Action onStartHost;
    public System.Action onServerConnect;
    public System.Action onClientConnect;
    public System.Action onClientDisconnect;
    public System.Action<List<MatchDesc>> onListMatch;
    public System.Action onLobbyServerPlayersReady;
    public System.Action onSetClientPlayer;
    public System.Action<NetworkConnection> onServerDisconnect;
    public System.Action<ulong> onDoneConnectingToFacilitator;
    public System.Action<int> onServerError;
    public System.Action<int> onClientError;
    
    [HideInInspector]
    public ClientPlayer clinetPlayer;

    /// <summary>
    /// Gets one entry per OnServerAddPlayer call, so a connection that adds two controllers appears
    /// twice, and each List.Remove takes out only the first occurrence.
    /// </summary>
    public List<NetworkConnection> connList = new List<NetworkConnection>();

    public override void Start()
    {
        base.Start();

        // The delayed call reads DebugModule.info only after Start has finished rather than during
        // it.
        InvokeManager.invoke(() =>
        {
            this.showGUI(DebugModule.info.showNetGUI);
            this.StopMatchMaker();
        }, 1);
    }

    public void showGUI(bool b)
    {
        // An existing HUD is reused before a new one is added, so repeated calls never stack
        // several HUD components.
        NetworkManagerHUD hud = this.gameObject.GetComponent<NetworkManagerHUD>();
        if (hud == null)
        {
            hud = this.gameObject.AddComponent<NetworkManagerHUD>();
        }
        hud.enabled = b;
    }

    public void setClientPlayer(ClientPlayer clinetPlayer)
    {
        this.clinetPlayer = clinetPlayer;

        // Only a non-null player raises onSetClientPlayer, so passing null just clears the field.
        if (clinetPlayer != null)
        {
            if (onSetClientPlayer != null)
            {
                onSetClientPlayer();
            }
        } 
    }


    #region    server
    public override void OnServerAddPlayer(NetworkConnection conn, short ctrlId)
    {
        base.OnServerAddPlayer(conn, ctrlId);

        Debug.Log("OnServerAddPlayer!!!!!!!!!!!!!!!!!!!");
        connList.Add(conn);
    }

    public override void OnServerRemovePlayer( NetworkConnection conn,  PlayerController ctrlId)
    {
        base.OnServerRemovePlayer(conn, ctrlId);

        connList.Remove(conn);
    }

    public override void OnStartHost()
    {
        base.OnStartHost();

        // Clearing at host start drops connections left over from an earlier session before new
        // players are added.
        connList.Clear();

        if (onStartHost != null )
        {
            onStartHost();
        }
    }

    public override void OnStopHost()
    {
        base.OnStopHost();

        connList.Clear();

        // Every host stop, whatever caused it, returns the app to the lobby through MyApp.
        MyApp.instance.backToLobby();
    }

    public override void OnServerConnect(NetworkConnection conn)
    {
        base.OnServerConnect(conn);
    }

    public override void OnServerDisconnect( NetworkConnection conn)
    {
        // The listener runs before the connection leaves connList and before its players are
        // destroyed, so it can still inspect both.
        if (onServerDisconnect != null)
            onServerDisconnect(conn);

        connList.Remove(conn);
        // Despawns every player object that belongs to this connection on the server.
        NetworkServer.DestroyPlayersForConnection(conn);

    }
    #endregion

    #region  client
    public override void OnClientConnect(NetworkConnection conn)
    {
        base.OnClientConnect(conn);

        if (onClientConnect != null)
        {
            onClientConnect();
        }
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        base.OnClientDisconnect(conn);

        if (onClientDisconnect != null)
        {
            onClientDisconnect();
        }
    }
    #endregion

    #region  matchMaker Callback
    /// <summary>
    /// Public matchmaker callback rather than an override, and it passes only the match list to
    /// listeners.
    /// </summary>
    public void OnListMatch(ListMatchResponse response)
    {
        if (onListMatch != null)
        {
            onListMatch(response.matches);
        }
    }
    #endregion

    public override void OnServerError(NetworkConnection conn, int errorCode)
    {

        base.OnServerError(conn, errorCode);

        if (onServerError != null)
        {
            onServerError(errorCode);
        }
    }
    public override void OnClientError(NetworkConnection conn, int errorCode)
    {
        //See doc NetworkError
        base.OnClientError(conn, errorCode);
        if (onClientError != null)
        {
            onClientError(errorCode);
        }
    }

    /// <summary>
    /// Casting to NetworkError and calling ToString gives the enum member name, so 0 becomes "Ok".
    /// A code with no matching member comes back as its digits.
    /// </summary>
    public string getError(int errorCode)
    {
        return ((NetworkError)errorCode).ToString();
    }

    public override void OnConnectionReplacedClient(NetworkConnection oldConnection, NetworkConnection newConnection)
    {
        base.OnConnectionReplacedClient(oldConnection, newConnection);
        Debug.Log("OnConnectionReplacedClient");

    }

    #region NetworkNATTraversalManager overrides
    ///////////////////////////////////////////////
    // NetworkNATTraversalManager overrides
    ///////////////////////////////////////////////
    //客戶端獲取 guid
    public override void OnDoneConnectingToFacilitator(ulong guid)
    {
        // The guid from the facilitator is passed to the listener unchanged.
        base.OnDoneConnectingToFacilitator(guid);
        if (onDoneConnectingToFacilitator != null)
        {
            onDoneConnectingToFacilitator(guid);
        }

    }

    public override void OnConnectionReplacedServer(NetworkConnection oldConnection, NetworkConnection newConnection)
    {
        base.OnConnectionReplacedServer(oldConnection, newConnection);
    }

    public override void OnHolePunchedClient(int natListenPort, int natConnectPort, bool success)
    {
        base.OnHolePunchedClient(natListenPort, natConnectPort, success);
    }

    public override void OnHolePunchedServer(int natListenPort, ulong clientGUID)
    {
        base.OnHolePunchedServer(natListenPort, clientGUID);
    }

    public override void OnMultiClientConnect(NetworkConnection conn)
    {
        base.OnMultiClientConnect(conn);
    }
    #endregion
}
