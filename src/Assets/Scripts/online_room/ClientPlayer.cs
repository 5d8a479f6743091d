/*
 * Represents one player in an online lobby using Unity's legacy networking. The local player
 * registers itself and sends its trimmed account name to the server, which broadcasts it to every
 * client. Client-side calls travel through Commands to the server, which relays most of them back
 * out through ClientRpcs. Server-side calls such as kick, systemSay and changeRoomState go
 * straight to ClientRpcs. The callbacks land in the shared lobby module, often by setting
 * refreshPlayerListNow so the player list redraws.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ClientPlayer : NetworkBehaviour
{
	[SyncVar] public string userName;
	[SyncVar] public bool isHost;
	[SyncVar] public bool isReady;
	public bool NetworkisReady { get { return isReady; } set { isReady = value; } }

	LobbyModule lobby;

	void Awake()
	{
		// Awake runs before Start, so lobby is set before Start or OnDestroy use it.
		transform.SetParent(MyApp.instance.net.transform);
		lobby = MyApp.instance.lobbyModule;
	}

	void Start()
	{
		if (isLocalPlayer) {
			MyApp.instance.net.setClientPlayer (this);
			// isServer is true only for the host's own player, so a remote client writes false
			// here, and that write stays local.
			isHost = isServer;
			lobby.myClientPlayer = this;
			string username = MyApp.instance.playerAccount.userName.Trim ();
			if (string.IsNullOrEmpty (username)) {
				// A name that is empty or only whitespace falls back to a placeholder.
				username = "??!";
			}
			userName = username;
			// A SyncVar set on a client is not synchronised, so the name is also sent to the
			// server.
			Cmd_setUserName (username);
		}
		lobby.addClientPlayer (this);
	}

	public void sendPrepareInfo(bool isPro, byte level, int heroIndex, byte[] ownHeros, int skinIndex)
	{
		Cmd_sendPrepareInfo (isPro, level, heroIndex, ownHeros, skinIndex);
	}

	[Command]
	void Cmd_sendPrepareInfo(bool isPro, byte level, int heroIndex, byte[] ownHeros, int skinIndex)
	{
		MyApp.instance.myGame.prepareModule.onCollectPrepareInfo (isPro, level, heroIndex, ownHeros, skinIndex, connectionToClient);
	}

	void OnDestroy()
	{
		if (isLocalPlayer)
			MyApp.instance.net.setClientPlayer(null);
		lobby.removeClientPlayer(this);
		lobby.refreshPlayerListNow = true;
	}

	public void sendPrepareDone()
	{
		Cmd_sendPrepareDone();
	}

	[Command]
	void Cmd_sendPrepareDone()
	{
		MyApp.instance.myGame.prepareModule.onCollectPrepareDone(connectionToClient);
	}

	[ClientRpc]
	void Rpc_onChange()
	{
		lobby.refreshPlayerListNow = true;
	}

	[Command]
	void Cmd_setUserName(string name)
	{
		userName = name;
		Rpc_setUserName (name);
	}

	[ClientRpc]
	void Rpc_setUserName(string name)
	{
		// The local player already set its own name in Start, so only remote copies take it here.
		if (!isLocalPlayer) {
			userName = name;
		}
		lobby.onClientPlayerSetUsername (this);
		if (isServer)
			MyApp.instance.lobbyModule.syncRoomState();
	}

	public void say (string str)
	{
		Cmd_say (str);
	}

	[Command]
	void Cmd_say(string str)
	{
		Rpc_say(str);
	}
	
	[ClientRpc]
	void Rpc_say(string str)
	{
		lobby.onPlayerSay(this, str);
	}

	public void systemSay(string str)
	{
		Rpc_systemSay (str);
	}

	[ClientRpc]
	void Rpc_systemSay(string str)
	{
		lobby.onSystemSay (str);
	}

	public void setReady(bool b)
	{
		Cmd_setReady(b);
	}

	[Command]
	void Cmd_setReady(bool b)
	{
		Rpc_setReady (b);
	}

	[ClientRpc]
	void Rpc_setReady(bool b)
	{
		// The Rpc sets the flag on every copy of this player, the server's included.
		isReady = b;
		lobby.refreshPlayerListNow = true;
	}
	
	public void kick()
	{
		Rpc_kick ();
	}
	
	[ClientRpc]
	public void Rpc_kick()
	{
		// Every client receives this, but only the kicked player's own machine marks itself
		// expelled.
		if(isLocalPlayer)
			lobby.expel = ExpelType.kickOut;
		if(isServer)
			InvokeManager.invoke(()=>{
				connectionToClient.Disconnect();
			},0.2f,0f);
	}

	public void changeRoomState(string roomName, byte member, byte round, byte robot, bool isPrivate)
	{
		Rpc_changeRoomState (roomName, member, round, robot, isPrivate);
	}

	[ClientRpc]
	void Rpc_changeRoomState(string roomName, byte member, byte round, byte robot, bool isPrivate)
	{
		// The host already holds these values, so only other clients copy them.
		if (!isServer) {
			lobby.roomName = roomName;
			lobby.playerCount = member;
			lobby.roundCount = round;
			lobby.robotCount = robot;
			lobby.isPrivateGame = isPrivate;
		}
		lobby.refreshPlayerListNow = true;
	}

	public void setTimeScale(float timeScale)
	{
		Rpc_setTimeScale (timeScale);
	}

	[ClientRpc]
	void Rpc_setTimeScale(float timeScale)
	{
		// Sets Unity's global time scale on every client; for example, 0 freezes all time-scaled
		// updates.
		Time.timeScale = timeScale;
	}

	public void startCountDown(int count)
	{
		Rpc_startCountDown (count);
	}

	[ClientRpc]
	public void Rpc_startCountDown(int count)
	{
		lobby.onStartCountDown (count);
	}
}
