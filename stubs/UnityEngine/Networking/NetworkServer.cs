// Stand-in for Unity's UnityEngine.Networking.NetworkServer (written from the game's calls): the server side of host mode.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        static uint nextId = 1;
        internal static readonly Dictionary<uint, NetworkIdentity> objects = new Dictionary<uint, NetworkIdentity>();
        internal static readonly List<NetworkConnection> connections = new List<NetworkConnection>();
        internal static NetworkConnection localConnection;

        public static bool active { get; internal set; }
        public static bool dontListen { get; set; }

        internal static NetworkIdentity Find(uint netId)
        {
            NetworkIdentity id;
            return objects.TryGetValue(netId, out id) && id != null ? id : null;
        }

        // As Unity's RequireComponent does for NetworkBehaviour, an object missing its NetworkIdentity gets one.
        internal static NetworkIdentity Identity(GameObject go) => go.GetComponent<NetworkIdentity>() ?? go.AddComponent<NetworkIdentity>();

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            NetworkIdentity id = Find(netId.Value);
            return id == null ? null : id.gameObject;
        }

        /// <summary>
        /// Spawning here only gives the object a new netId and registers it. Unity's
        /// NetworkServer.Spawn also tells every ready client to spawn it.
        /// </summary>
        public static void Spawn(GameObject obj)
        {
            if (!active)
            {
                Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            NetworkIdentity id = Identity(obj);
            if (Find(id.netId.Value) == id) return;
            id.ResetState();
            id.netId = new NetworkInstanceId(nextId++);
            id.hasAuthority = !id.localPlayerAuthority;
            objects[id.netId.Value] = id;
        }

        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn)
        {
            Spawn(obj);
            return active && Identity(obj).AssignClientAuthority(conn);
        }

        // Scene objects: Unity's server spawns every NetworkIdentity of a scene when it starts or loads one.
        public static bool SpawnObjects()
        {
            if (!active) return false;
            foreach (GameObject go in new List<GameObject>(Engine.AllGameObjects))
            {
                NetworkIdentity id = go.GetComponent<NetworkBehaviour>() != null ? Identity(go) : go.GetComponent<NetworkIdentity>();
                if (id == null || Find(id.netId.Value) == id) continue;
                Spawn(go);
                id.sceneObject = true;
            }
            return true;
        }

        /// <summary>
        /// This always returns true. Unity's version returns false when the connection already has
        /// a player with the same playerControllerId.
        /// </summary>
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            NetworkIdentity id = Identity(player);
            Spawn(player);
            conn.playerControllers.Add(new PlayerController { gameObject = player, playerControllerId = playerControllerId });
            id.connectionToClient = conn;
            id.playerControllerId = playerControllerId;
            if (conn == localConnection)
            {
                id.isLocalPlayer = id.hasAuthority = true;
                id.connectionToServer = conn;
            }
            return true;
        }

        public static void SetAllClientsNotReady()
        {
            foreach (NetworkConnection conn in connections)
            {
                conn.isReady = false;
            }
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (PlayerController pc in conn.playerControllers)
                if (pc.gameObject != null) Object.Destroy(pc.gameObject);
            conn.playerControllers.Clear();
        }

        // Spawned objects go with the server; scene objects stay, unspawned (Unity also hides them until the next start).
        public static void Shutdown()
        {
            foreach (NetworkIdentity id in new List<NetworkIdentity>(objects.Values))
            {
                if (id == null) continue;
                if (id.sceneObject) id.ResetState();
                else Object.Destroy(id.gameObject);
            }
            objects.Clear();
            connections.Clear();
            localConnection = null;
            active = dontListen = false;
        }
    }
}
