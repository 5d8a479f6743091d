/*
 * Host-migration manager that keeps the base reconnect handling and only adds a log line with the
 * new connection, old player, old connection id and controller id.
 */
using UnityEngine;
using UnityEngine.Networking;

public class MyMigrationManager : NetworkMigrationManager {

    protected override void OnServerReconnectPlayer(NetworkConnection newConnection, GameObject oldPlayer, int oldConnectionId, short playerControllerId)
    {
        base.OnServerReconnectPlayer(newConnection, oldPlayer, oldConnectionId, playerControllerId);

        Debug.LogFormat("OnServerReconnectPlayer {0}, {1}, {2}, {3}", newConnection, oldPlayer, oldConnectionId, playerControllerId);
    }
}
