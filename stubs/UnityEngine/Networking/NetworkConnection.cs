// Stand-in for Unity's UnityEngine.Networking.NetworkConnection and PlayerController (written from the game's calls).
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        public int connectionId;
        public string address;
        public bool isReady;
        public readonly List<PlayerController> playerControllers = new List<PlayerController>();

        /// <summary>
        /// Unity's Disconnect clears isReady and reports the disconnect through the transport
        /// later, while this one runs the manager's handler at once.
        /// </summary>
        public void Disconnect()
        {
            NetworkManager nm = NetworkManager.singleton;
            if (NetworkServer.connections.Remove(this)) { if (nm != null) nm.OnServerDisconnect(this); }
            else if (nm != null && nm.client != null && nm.client.connection == this) nm.OnClientDisconnect(this);
        }

        public override string ToString() => "connectionId: " + connectionId + " isReady: " + isReady;
    }

    public class PlayerController
    {
        public short playerControllerId = -1;
        public GameObject gameObject;
    }
}
