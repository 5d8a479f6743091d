/*
 * Lobby player object whose user name and host flag are SyncVars set on the server and replicated
 * to clients. Chat text goes from the owning client to the server as a command and is rebroadcast
 * to every client as an RPC.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MyLobbyPlayer : NetworkLobbyPlayer {
    [SyncVar]
    public string userName;

    [SyncVar]
    public bool isHost;

    void Awake()
    {
        // The player is attached under the networking object's transform, so MyApp.instance.net
        // must exist when this object wakes.
        transform.SetParent(MyApp.instance.net.transform);
    }

    void Start()
    {
        
    }

    [ClientRpc]
    void Rpc_onChange() {
        
    }

    [Command]
    void Cmd_setUserName(string name)
    {
        // This runs on the server, so assigning the SyncVar replicates the new name to clients,
        // and the RPC then notifies every client.
        userName = name;
        Rpc_onChange();
    }

    void Update()
    {
    }

    public void say(string str)
    {
        Cmd_say(str);
    }
    [Command]
    void Cmd_say(string str)
    {
        Rpc_say(str);
    }
    [ClientRpc]
    void Rpc_say(string str)
    {

    }


    public void systemSay(string str)
    {
        Cmd_systemSay(str);
    }
    [Command]
    void Cmd_systemSay(string str)
    {
        Rpc_systemSay(str);
    }
    [ClientRpc]
    void Rpc_systemSay(string str)
    {
    }

    void OnDestroy() {
    }

    public override void OnClientReady(bool readyState)
    {
        // Only the server instance raises the RPC, so clients hear of a ready change from the
        // server and not from each other.
        if (isServer)
        {
            Rpc_OnClientReady();
        }
    }

    [ClientRpc]
    void Rpc_OnClientReady() {
    }
}
