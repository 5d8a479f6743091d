// Stand-in for Unity's UnityEngine.Networking.NetworkBehaviour (written from the game's calls and its decompiled weaver code).
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

        static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> invokers = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();

        NetworkIdentity view => NetworkServer.Identity(gameObject);
        public bool isServer => view.isServer;
        public bool isClient => view.isClient;
        public bool isLocalPlayer => view.isLocalPlayer;
        public bool hasAuthority => view.hasAuthority;
        public NetworkInstanceId netId => view.netId;
        public NetworkConnection connectionToClient => view.connectionToClient;
        public NetworkConnection connectionToServer => view.connectionToServer;
        public short playerControllerId => view.playerControllerId;

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) =>
            invokers[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func);
        protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) =>
            invokers[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func);

        // On the host the server's ClientRpc reaches its own client at once.
        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
        {
            if (!isServer)
            {
                Debug.LogWarning("ClientRpc call on un-spawned object");
                return;
            }
            if (NetworkClient.active) Invoke(writer, rpcName);
        }

        // Only the host's own client has a server in this process to send to.
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            if (!isLocalPlayer && !hasAuthority)
            {
                Debug.LogWarning("Trying to send command for object without authority.");
                return;
            }
            // The channel id is ignored here, as it is for ClientRpc calls.
            if (NetworkServer.active) Invoke(writer, cmdName);
        }

        // The message reads back as (short)size, (short)msgType, packed hash, netId, then the arguments.
        static void Invoke(NetworkWriter writer, string name)
        {
            NetworkReader reader = new NetworkReader(writer);
            reader.ReadInt16();
            reader.ReadInt16();
            int hash = (int)reader.ReadPackedUInt32();
            NetworkIdentity id = NetworkServer.Find(reader.ReadPackedUInt32());
            KeyValuePair<Type, CmdDelegate> inv;
            NetworkBehaviour target = id != null && invokers.TryGetValue(hash, out inv) ? id.gameObject.GetComponent(inv.Key) as NetworkBehaviour : null;
            if (target == null)
            {
                Debug.LogWarning("Found no receiver for incoming " + name);
                return;
            }
            invokers[hash].Value(target, reader);
        }
    }
}
