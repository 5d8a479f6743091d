// Stand-in for the NAT Traversal plug-in's NATTraversal.NetworkManager and NATHelper (written from the game's calls):
// no facilitator, matchmaker or hole punching; hosting is UNET's host mode.
using System;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

namespace NATTraversal
{
    public class NATHelper
    {
        public ulong guid = (ulong)new Random().NextInt64(1, long.MaxValue);
        internal bool punching;
        public void stopPortForwarding() { }
        public void StopPunchingThrough() { punching = false; }
    }

    public class NetworkManager : UnityEngine.Networking.NetworkManager
    {
        public NATHelper natHelper = new NATHelper();
        public string hostExternalIP = "127.0.0.1";
        public string hostInternalIP = "127.0.0.1";

        public virtual void Start() { }

        public void StartHostAll(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, int eloScore, int requestDomain, Action<CreateMatchResponse> callback)
        {
            // The match settings are ignored and no match is created; the plug-in registers one
            // with its matchmaker.
            bool ok = StartHost() != null;
            if (callback != null) callback(new CreateMatchResponse { success = ok, address = hostExternalIP, port = networkPort });
        }

        // There is no real host to reach: after a second of "punching through" the joining client is connected in this
        // process only (NetworkClient.active, OnClientConnect, so the lobby shows its room page); no player or room state
        // comes from the host. If NAT_PUNCH names a RakNet error (e.g. ID_NAT_PUNCHTHROUGH_FAILED), the punch fails with it.
        public void StartClientAll(string publicIP, string internalIP, ulong guid)
        {
            networkAddress = publicIP;
            natHelper.punching = true;
            Invoke("punched", 1f);
        }

        void punched()
        {
            if (!natHelper.punching) return;
            natHelper.punching = false;
            string error = Environment.GetEnvironmentVariable("NAT_PUNCH");
            if (!string.IsNullOrEmpty(error))
            {
                UnityEngine.Debug.LogError("NAT punch-through to " + networkAddress + " failed: " + error);
                return;
            }
            NetworkConnection conn = new NetworkConnection { connectionId = 1, address = networkAddress };
            client = new NetworkClient { connection = conn };
            NetworkClient.active = isNetworkActive = true;
            OnClientConnect(conn);
        }

        /// <summary>
        /// This stub never calls these; the plug-in raises them on facilitator and punch-through
        /// events.
        /// </summary>
        public virtual void OnDoneConnectingToFacilitator(ulong guid) { }
        public virtual void OnHolePunchedClient(int natListenPort, int natConnectPort, bool success) { }
        public virtual void OnHolePunchedServer(int natListenPort, ulong clientGUID) { }
        public virtual void OnMultiClientConnect(NetworkConnection conn) { }
        public virtual void OnConnectionReplacedClient(NetworkConnection oldConnection, NetworkConnection newConnection) { }
        public virtual void OnConnectionReplacedServer(NetworkConnection oldConnection, NetworkConnection newConnection) { }
    }
}
