// Stand-in for Unity's UnityEngine.Networking.NetworkManager (written from the game's calls): host mode in one process.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public static string networkSceneName = "";

        public bool dontDestroyOnLoad = true;
        public GameObject playerPrefab;
        public bool autoCreatePlayer = true;
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public string onlineScene = "";
        public string offlineScene = "";
        public NetworkClient client;
        public bool isNetworkActive;

        void Awake()
        {
            // A manager that outlived its engine (tests boot anew) leaves no network state behind.
            if (singleton == null)
            {
                NetworkServer.Shutdown();
                NetworkClient.ShutdownAll();
                networkSceneName = "";
            }
            singleton = this;
            if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
        }

        // Unity's order: OnStartHost, the server starts (scene objects spawn), OnServerConnect; then the
        // local client connects (OnClientConnect, whose base readies it and adds its player through OnServerAddPlayer).
        public virtual NetworkClient StartHost()
        {
            OnStartHost();
            if (!StartServer()) return null;
            NetworkConnection conn = new NetworkConnection { address = "localClient" };
            NetworkServer.localConnection = conn;
            NetworkServer.connections.Add(conn);
            client = new NetworkClient { connection = conn };
            NetworkClient.active = true;
            OnServerConnect(conn);
            OnClientConnect(conn);
            if (!string.IsNullOrEmpty(onlineScene) && onlineScene != networkSceneName) ServerChangeScene(onlineScene);
            return client;
        }

        public bool StartServer()
        {
            if (NetworkServer.active)
            {
                Debug.LogError("StartServer listen failed.");
                return false;
            }
            NetworkServer.active = isNetworkActive = true;
            NetworkServer.SpawnObjects();
            return true;
        }

        public void StopHost()
        {
            OnStopHost();
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            NetworkServer.Shutdown();
            isNetworkActive = false;
            networkSceneName = "";
        }

        public void StopClient()
        {
            client = null;
            NetworkClient.active = isNetworkActive = false;
            if (!string.IsNullOrEmpty(offlineScene)) SceneManager.LoadScene(offlineScene);
        }

        /// <summary>
        /// Does nothing here, as no matchmaker exists in this process.
        /// </summary>
        public void StopMatchMaker() { }

        // The load happens at the end of the frame, as in Unity; the server then spawns the new scene's objects
        // and the host's client, ready again, keeps its player (or gets one).
        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrEmpty(newSceneName))
            {
                Debug.LogError("ServerChangeScene empty scene name");
                return;
            }
            NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;
            SceneManager.LoadScene(newSceneName);
            Engine.atFrameEnd(() =>
            {
                if (!NetworkServer.active || networkSceneName != newSceneName) return;
                NetworkServer.SpawnObjects();
                if (client != null) OnClientSceneChanged(client.connection);
            });
        }

        // ClientScene.Ready and AddPlayer(0): only the host's own client reaches a server in this process.
        void ReadyAndAddPlayer(NetworkConnection conn)
        {
            conn.isReady = true;
            if (conn != NetworkServer.localConnection) return;
            if (autoCreatePlayer && (conn.playerControllers.Count == 0 || conn.playerControllers[0].gameObject == null))
                OnServerAddPlayer(conn, 0);
        }

        public virtual void OnStartHost() { }
        public virtual void OnStopHost() { }

        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) => NetworkServer.DestroyPlayersForConnection(conn);

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null)
            {
                Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
                return;
            }
            // The player always appears at the origin, whereas Unity's base places it at a
            // registered start position when there is one.
            GameObject player = (GameObject)Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }

        public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
        {
            if (player.gameObject != null) Destroy(player.gameObject);
        }

        public virtual void OnServerError(NetworkConnection conn, int errorCode) { }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            if (string.IsNullOrEmpty(onlineScene) || onlineScene == offlineScene) ReadyAndAddPlayer(conn);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn) => StopClient();
        public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
        public virtual void OnClientSceneChanged(NetworkConnection conn) => ReadyAndAddPlayer(conn);
    }
}
