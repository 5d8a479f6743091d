// Stand-in for Unity's smaller UNET pieces (written from the game's calls): NetworkLobbyPlayer, NetworkMigrationManager,
// NetworkManagerHUD, NetworkTransform, NetworkCRC, NetworkError and the [SyncVar]/[Command]/[ClientRpc] markers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unity's copy also tracks the player's ready state and lobby slot. Here the class has no
    /// state.
    /// </summary>
    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public virtual void OnClientReady(bool readyState) { }
    }

    public class NetworkMigrationManager : MonoBehaviour
    {
        protected virtual void OnServerReconnectPlayer(NetworkConnection newConnection, GameObject oldPlayer, int oldConnectionId, short playerControllerId) { }
    }

    public class NetworkManagerHUD : MonoBehaviour
    {
        public bool showGUI = true;
    }

    public class NetworkTransform : NetworkBehaviour { }

    public static class NetworkCRC
    {
        /// <summary>
        /// This registers nothing. Unity records the behaviour's channel for the CRC check.
        /// </summary>
        public static void RegisterBehaviour(string name, int channel) { }
    }

    public enum NetworkError { Ok, WrongHost, WrongConnection, WrongChannel, NoResources, BadMessage, Timeout, MessageToLong, WrongOperation, VersionMismatch, CRCMismatch, DNSFailure }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { public string hook; }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { public int channel; }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { public int channel; }
}
