/*
 * Runs the multiplayer room lifecycle. start wires the network and Steam lobby callbacks. Room
 * lists are rebuilt and filtered from lobby results, and joining a lobby leads, through
 * onEnterLobby, to connecting to the host's address and guid. Players, robots and chat are tracked
 * while in a room. When refreshPlayerList finds every player ready and the room full, the server
 * calls startCountDown, which sends 3. updateCountDown then sends 2, 1, 0 and -1 on later frames
 * before startGame changes scene. On a client that was in a room, closeRoom restarts a local host
 * with isResetingNet set, and onStartHost stops that host again and clears the flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using System.Text;

public class LobbyModule : ModuleBase
{
	

	
	/// <summary>
	/// Read by backToLobby to choose the return page: 10 or 23 go to 10, 15 goes to 15, and 14, 16
	/// or anything else go to 14.
	/// </summary>
	public int lastPage;

	

	public string roomName;

	

	/// <summary>
	/// Added to lobbyPlayerList.Count wherever room size is compared with playerCount or sent to
	/// the Steam lobby; closeRoom resets it to 0.
	/// </summary>
	public int robotCount;

	

	public int roundCount;

	

	public int playerCount;

	

	public bool isPrivateGame;

	

	public int singleAILevel;

	

	public int singlePlayerCount;

	

	/// <summary>
	/// Picks the warning onClientDisconnect shows; backToLobby resets it to disconnect after every
	/// return.
	/// </summary>
	public ExpelType expel;

	

	public bool isInRoom;

	

	public bool isInFinalPage;

	

	/// <summary>
	/// True from the first countdown tick until the -1 tick arrives.
	/// </summary>
	private bool _isStartCountDown;

	

	/// <summary>
	/// Set for one second after the -1 tick, so isStartCountDown and onClientConnect still treat
	/// the countdown as running while the scene changes.
	/// </summary>
	private bool _isStartCountDownDelay;

	

	/// <summary>
	/// Seconds elapsed on the server since startCountDown; updateCountDown compares it against
	/// whole-second marks.
	/// </summary>
	private float startCountTime;

	

	/// <summary>
	/// While set, the connect, disconnect and host-start callbacks skip their normal handling,
	/// because the local host is being restarted and then stopped by closeRoom and onStartHost.
	/// </summary>
	public bool isResetingNet;

	

	public bool isRoomListRefreshing;

	

	public bool isQuickMath;

	

	public ClientPlayer myClientPlayer;

	

	/// <summary>
	/// Deferred request that the next update serves by calling refreshPlayerList once and clearing
	/// the flag.
	/// </summary>
	public bool refreshPlayerListNow;

	

	/// <summary>
	/// Running chat log with entries separated by newlines and no leading newline; replaced with an
	/// empty builder on start, connect and closeRoom.
	/// </summary>
	public StringBuilder chatString = new StringBuilder();

	

	public int distanceFilter = 2;

	

	/// <summary>
	/// One Ping per public IP, kept across list refreshes so rooms on the same host share a
	/// measurement.
	/// </summary>
	public Dictionary<string, Ping> pingDic = new Dictionary<string, Ping>();

	

	/// <summary>
	/// Steam lobby IDs that could not be entered; onGetLobbyList drops them from later lists.
	/// </summary>
	public List<ulong> closedRoomList = new List<ulong>();

	

	public List<ClientPlayer> lobbyPlayerList = new List<ClientPlayer>();


	
	public List<RoomInfo> roomInfoList = new List<RoomInfo>();

	

	
	public bool isStartCountDown()
	{
		// Stays true for one second after the countdown ends because of the delay flag.
		return _isStartCountDown || _isStartCountDownDelay;
	}

	

	
	public void startCountDown()
	{
		// Only the server drives the countdown; clients receive each tick through
		// onStartCountDown.
		if (isServer)
		{
			if (DebugModule.info.skipCountdown)
			{
				startGame();
				return;
			}
			steam.lobby.setRoomStarted(true);
			_isStartCountDown = true;
			startCountTime = 0f;
			// Sends the first tick, 3; updateCountDown sends the remaining ticks from the elapsed
			// time.
			myClientPlayer.startCountDown(3);
		}
	}

	

	
	public void onStartCountDown(int count)
	{
		// A count of -1 marks the end of the countdown rather than a number to display.
		if (count == -1)
		{
			_isStartCountDownDelay = true;
			invoke(delegate
			{
				_isStartCountDownDelay = false;
			}, 1f);
			_isStartCountDown = false;
		}
		else
		{
			_isStartCountDown = true;
			StartCountDownUI coutDownUI = ui.getUI<StartCountDownUI>();
			coutDownUI.setCountDown(count);
			coutDownUI.show();
			// The 0 tick stays visible for 1.1 seconds before the countdown UI hides.
			if (count == 0)
			{
				invoke(delegate
				{
					coutDownUI.hide();
				}, 1.1f);
			}
			soundMod.play(new SoundRequest("system_custom_clock"));
		}
	}

	

	
	public void startGame()
	{
		((NetworkManager)net).ServerChangeScene("PlayScene");
	}

	

	
	public void endGame()
	{
		// Tutorial games close the room and return to page 10 instead of showing final results.
		if (myApp.gameMode == GameMode.tutor)
		{
			closeRoom();
			ui.switchPage(10);
			myApp.tutorModule.checkPlayTutor2();
		}
		else if (myApp.gameMode == GameMode.tutorSoloRobot || myApp.gameMode == GameMode.single)
		{
			// Clears the first-game flag and saves it before results are shown for solo modes.
			myApp.tutorModule.isFirstGame = false;
			myApp.tutorModule._save();
			FinalResultUI finalResultUI = ui.getUI<FinalResultUI>();
			finalResultUI.reset();
			finalResultUI.show();
			finalResultUI.play();
			ui.showInGameUI(false);
		}
		else
		{
			FinalResultUI finalResultUI = ui.getUI<FinalResultUI>();
			finalResultUI.reset();
			finalResultUI.show();
			finalResultUI.play();
			ui.showInGameUI(false);
		}
	}

	

	
	public void kickPlayer(ClientPlayer player)
	{
		player.kick();
	}

	

	
	public void changeRoom(int i)
	{
		steam.lobby.setRoundState(i);
	}

	

	
	public void resetLobby()
	{
	}

	

	
	public void startQuickMatch()
	{
	}

	

	
	public void stopQuickMatch()
	{
	}

	

	
	public void refreshRoomList()
	{
	}

	

	
	public ClientPlayer getClientPlayer(int connectionId)
	{
		// Linear search by network connection id; returns null when no lobby player matches.
		foreach (ClientPlayer lobbyPlayer in lobbyPlayerList)
		{
			if (lobbyPlayer.connectionToClient.connectionId == connectionId)
			{
				return lobbyPlayer;
			}
		}
		return null;
	}

	

	
	protected override void start()
	{
		base.start();
		net.onStartHost = onStartHost;
		net.onListMatch = onListMatch;
		net.onClientConnect = onClientConnect;
		net.onClientDisconnect = onClientDisconnect;
		net.onLobbyServerPlayersReady = onLobbyServerPlayersReady;
		net.onServerDisconnect = onServerDisconnect;
		net.onDoneConnectingToFacilitator = onDoneConnectingToFacilitator;
		net.onServerError = onServerError;
		net.onClientError = onClientError;
		steam.lobby.onGetLobbyList = onGetLobbyList;
		steam.lobby.onCreateLobby = onCreateLobby;
		steam.lobby.onJoinInvite = onJoinInvite;
		steam.lobby.onEnterLobby = onEnterLobby;
		steam.lobby.onHostLeave = onHostLeave;
		// Restores saved single-mode choices, defaulting to AI level 0 and 4 players.
		singleAILevel = myApp.saveModule.read("singleAILevel", 0);
		singlePlayerCount = myApp.saveModule.read("singlePlayerCount", 4);
		ui.getUI<RoomCharUI>().clearChatText();
		ui.getUI<InGameChatUI>().clearChatText();
		chatString = new StringBuilder();
	}

	

	
	private void onDoneConnectingToFacilitator(ulong guid)
	{
		// A zero guid selects warning state 0 and any other value selects state 1.
		if (guid == 0L)
		{
			ui.getUI<RoomListUI>().showNoFacilitatorWarning(0);
		}
		else
		{
			ui.getUI<RoomListUI>().showNoFacilitatorWarning(1);
		}
	}

	

	
	private void onServerError(int errorCode)
	{
		string text = "Server Error:" + net.getError(errorCode);
		WarningUI warningUI = ui.getUI<WarningUI>();
		warningUI.set(text);
		warningUI.show();
	}

	

	
	private void onClientError(int errorCode)
	{
		string text = "Client Error:" + net.getError(errorCode);
		WarningUI warningUI = ui.getUI<WarningUI>();
		warningUI.set(text);
		warningUI.show();
	}

	

	
	protected override void update()
	{
		base.update();
		if (refreshPlayerListNow)
		{
			refreshPlayerList();
			refreshPlayerListNow = false;
		}
		updateCountDown();
	}

	

	
	/// <summary>
	/// Sends at most one tick per frame when the timer crosses a whole second. For example, going
	/// from 0.98 to 1.01 sends 2, and going from 3.99 to 4.02 sends -1 and starts the game. Because
	/// the checks are chained with else-if, a frame that jumps over two marks sends only the lower
	/// tick.
	/// </summary>
	public void updateCountDown()
	{
		if (isInRoom && isServer && _isStartCountDown)
		{
			float lastTime = startCountTime;
			startCountTime += Time.deltaTime;
			if (lastTime < 1f && startCountTime >= 1f)
			{
				myClientPlayer.startCountDown(2);
			}
			else if (lastTime < 2f && startCountTime >= 2f)
			{
				myClientPlayer.startCountDown(1);
			}
			else if (lastTime < 3f && startCountTime >= 3f)
			{
				myClientPlayer.startCountDown(0);
			}
			else if (lastTime < 4f && startCountTime >= 4f)
			{
				myClientPlayer.startCountDown(-1);
				startGame();
			}
		}
	}

	

	
	public void addClientPlayer(ClientPlayer cp)
	{
		lobbyPlayerList.Add(cp);
	}

	

	
	public void onClientPlayerSetUsername(ClientPlayer cp)
	{
		// Join sound and chat notice are only for other players, not the local one.
		if (!cp.isLocalPlayer)
		{
			SoundRequest soundRequest = new SoundRequest();
			soundRequest.name = "system_custom_playerEnter";
			soundMod.play(soundRequest);
			string str = string.Format(getStr("ui_lobby_play_join"), cp.userName);
			onSystemSay(str);
		}
	}

	

	
	public void removeClientPlayer(ClientPlayer cp)
	{
		// Leaves the list before the notice, so a following refreshPlayerList counts without this
		// player.
		lobbyPlayerList.Remove(cp);
		if (!cp.isLocalPlayer)
		{
			SoundRequest soundRequest = new SoundRequest();
			soundRequest.name = "system_custom_playerLeave";
			soundMod.play(soundRequest);
			string str = string.Format(getStr("ui_lobby_play_exit"), cp.userName);
			onSystemSay(str);
		}
	}

	

	
	private void onServerDisconnect(NetworkConnection conn)
	{
		// Disconnects caused by the reset host are ignored.
		if (!isResetingNet)
		{
			MyGame myGame = MyApp.instance.myGame;
			if ((bool)myGame)
			{
				myGame.prepareModule.onPlayerDisconnect(conn);
			}
			ClientPlayer clientPlayer = getClientPlayer(conn.connectionId);
			if ((bool)clientPlayer)
			{
				UnityEngine.Object.Destroy(clientPlayer);
			}
		}
	}

	

	
	private void onStartHost()
	{
		if (isResetingNet)
		{
			// Stops the reset host after 0.2 s and clears the flag at 0.4 s, so callbacks fired by
			// the stop still see the reset in progress.
			invoke(delegate
			{
				NetworkServer.SetAllClientsNotReady();
				net.StopHost();
			}, 0.2f);
			invoke(delegate
			{
				isResetingNet = false;
			}, 0.4f);
		}
		else
		{
			// Lobby visibility is "public" unless isPrivateGame asks for "friendsOnly".
			string text = "public";
			if (isPrivateGame)
			{
				text = "friendsOnly";
			}
			if (myApp.gameMode == GameMode.normal)
			{
				// The Steam lobby cap is fixed at 8, independent of playerCount, and only normal
				// mode creates a lobby.
				int maxMembers = 8;
				steam.lobby.createLobby(maxMembers, text);
			}
		}
	}

	

	
	private void onClientConnect()
	{
		if (isResetingNet)
		{
			return;
		}
		// Connections that arrive during a running game or countdown do not reset the room UI.
		if (myGame || _isStartCountDown || _isStartCountDownDelay)
		{
			return;
		}
		// Normal mode opens room page 16; other modes skip the room and load the play scene
		// directly.
		if (myApp.gameMode == GameMode.normal)
		{
			ui.switchPage(16);
		}
		else
		{
			((NetworkManager)net).ServerChangeScene("PlayScene");
		}
		isInRoom = true;
		ui.getUI<RoomCharUI>().clearChatText();
		ui.getUI<InGameChatUI>().clearChatText();
		chatString = new StringBuilder();
		WaitingPanel waitingPanel = ui.getUI<WaitingPanel>();
		waitingPanel.hide();
	}

	

	
	



	
	private void onClientDisconnect()
	{
		Debug.Log("disconnect");
		if (isResetingNet)
		{
			return;
		}
		// Networking is torn down first; the branches below only choose the message and page.
		closeRoom();
		// On the final results page the player stays put and only gets a chat notice.
		if (isInFinalPage)
		{
			onSystemSay(getStr("ui_lobby_inFinalPage_roomClose"));
			return;
		}
		if (expel == ExpelType.disconnect)
		{
			WarningUI warningUI = ui.getUI<WarningUI>();
			warningUI.set(getStr("ui_roomList_room_closed"));
			warningUI.show();
		}
		else if (expel == ExpelType.kickOut)
		{
			WarningUI warningUI = ui.getUI<WarningUI>();
			warningUI.set(getStr("ui_roomList_been_kick_out"));
			warningUI.show();
		}
		else if (expel == ExpelType.alreadyStarted)
		{
			WarningUI warningUI = ui.getUI<WarningUI>();
			warningUI.set(getStr("ui_warning_gameAlreadyStart"));
			warningUI.show();
		}
		backToLobby();
	}

	

	
	public void saveCreateRoomSetting(string roomName)
	{
		myApp.saveModule.write("lobby_roomName", roomName);
		myApp.saveModule.write("lobby_playerCount", playerCount);
		myApp.saveModule.write("lobby_roundCount", roundCount);
	}

	

	
	public void loadCreateRoomSetting()
	{
		// Defaults used when nothing was saved: empty name, 4 players, 3 rounds.
		roomName = myApp.saveModule.read("lobby_roomName", string.Empty);
		playerCount = myApp.saveModule.read("lobby_playerCount", 4);
		roundCount = myApp.saveModule.read("lobby_roundCount", 3);
	}

	

	
	public void startSingleMode(GameMode gameMode)
	{
		myApp.gameMode = gameMode;
		// Single modes host without listening, so no remote client can join.
		NetworkServer.dontListen = true;
		((NetworkManager)net).StartHost();
	}

	

	
	public void createMatch()
	{
		myApp.gameMode = GameMode.normal;
		// Packs host name, room name and rounds as "host,room,rounds", the comma layout
		// onListMatch splits back out.
		string extraData = string.Format("{0},{1},{2}", myApp.playerAccount.userName, roomName, roundCount);
		net.StartHostAll(extraData, (uint)playerCount, true, string.Empty, 0, 0, onCreateMatchResponse);
	}

	

	
	private void onCreateMatchResponse(CreateMatchResponse response)
	{
		UnityEngine.Debug.Log(response);
	}

	

	
	public void onNATPunchFaild()
	{
		WarningUI warningUI = ui.getUI<WarningUI>();
		warningUI.set(getStr("ui_warning_natPunchFaild"));
		warningUI.show();
		steam.lobby.leaveLobby();
		onJoinRoomInterrupt();
	}

	

	
	/// <summary>
	/// Publishes what joiners need, including the public and internal IPs and the NAT guid that
	/// onEnterLobby passes to StartClientAll.
	/// </summary>
	private void onCreateLobby()
	{
		SteamLobbyInfo steamLobbyInfo = new SteamLobbyInfo();
		steamLobbyInfo.hostPlayer = myApp.playerAccount.userName;
		steamLobbyInfo.name = roomName;
		steamLobbyInfo.playerCountMax = playerCount;
		steamLobbyInfo.roundCount = roundCount;
		steamLobbyInfo.guid = net.natHelper.guid.ToString();
		steamLobbyInfo.publicIP = net.hostExternalIP;
		steamLobbyInfo.internalIP = net.hostInternalIP;
		steamLobbyInfo.version = myApp.gameVersion;
		steam.lobby.setLobbyData(steamLobbyInfo);
		steam.lobby.setRoomMembers(lobbyPlayerList.Count + robotCount);
	}

	

	
	public void listMatch()
	{
		steam.lobby.requestLobbyList(distanceFilter);
	}

	

	
	private void refreshRoom(SteamLobbyInfo lobbyInfo)
	{
		// Replaces fields of the entry with the same Steam lobby ID; if none matches, the list is
		// only re-sorted.
		for (int i = 0; i < roomInfoList.Count; i++)
		{
			if (roomInfoList[i].lobbyInfo.LobbyID.m_SteamID == lobbyInfo.LobbyID.m_SteamID)
			{
				RoomInfo roomInfo = roomInfoList[i];
				roomInfo.lobbyInfo = lobbyInfo;
				roomInfo.name = lobbyInfo.name;
				roomInfo.hostPlayer = lobbyInfo.hostPlayer;
				roomInfo.playerCount = lobbyInfo.playerCount;
				roomInfo.playerCountMax = lobbyInfo.playerCountMax;
				roomInfo.roundCount = lobbyInfo.roundCount;
				roomInfo.progress = lobbyInfo.progress;
				break;
			}
		}
		// Orders by progress and then by name, so rooms not yet started (progress 0) come first.
		// For example, (0,"B"), (2,"A"), (0,"A") sorts to (0,"A"), (0,"B"), (2,"A").
		roomInfoList.Sort(delegate(RoomInfo x, RoomInfo y)
		{
			if (x.progress == y.progress)
			{
				return x.name.CompareTo(y.name);
			}
			return x.progress.CompareTo(y.progress);
		});
		RoomListUI roomListUI = ui.getUI<RoomListUI>();
		roomListUI.refresh();
		roomListUI.clearSelectedSlot();
	}

	

	
	private void removeRoom(SteamLobbyInfo lobbyInfo)
	{
		for (int i = 0; i < roomInfoList.Count; i++)
		{
			if (roomInfoList[i].lobbyInfo.LobbyID.m_SteamID == lobbyInfo.LobbyID.m_SteamID)
			{
				roomInfoList.RemoveAt(i);
				break;
			}
		}
		RoomListUI roomListUI = ui.getUI<RoomListUI>();
		roomListUI.refresh();
		roomListUI.clearSelectedSlot();
	}

	

	
	private void onGetLobbyList(SteamLobbyInfo[] lobbyInfoArr)
	{
		// The list is rebuilt from scratch on every result.
		roomInfoList.Clear();
		for (int i = 0; i < lobbyInfoArr.Length; i++)
		{
			SteamLobbyInfo lobbyInfo = lobbyInfoArr[i];
			RoomInfo roomInfo = new RoomInfo();
			roomInfo.lobbyInfo = lobbyInfo;
			// Unless showAllRoom is set, this skips lobbies with neither name nor host, with zero
			// Steam or player count, named "admin test" without showTestRoom, with a different
			// game version, or already marked closed.
			if (!DebugModule.info.showAllRoom && ((string.IsNullOrEmpty(lobbyInfo.name) && string.IsNullOrEmpty(lobbyInfo.hostPlayer)) || lobbyInfo.steamPlayerCount == 0 || lobbyInfo.playerCount == 0 || (!DebugModule.info.showTestRoom && lobbyInfo.name == "admin test") || lobbyInfo.version != myApp.gameVersion || closedRoomList.Contains(lobbyInfo.LobbyID.m_SteamID)))
			{
				continue;
			}
			roomInfo.name = lobbyInfo.name;
			roomInfo.hostPlayer = lobbyInfo.hostPlayer;
			roomInfo.playerCount = lobbyInfo.playerCount;
			roomInfo.playerCountMax = lobbyInfo.playerCountMax;
			roomInfo.roundCount = lobbyInfo.roundCount;
			roomInfo.progress = lobbyInfo.progress;
			Ping value = null;
			if (!pingDic.TryGetValue(lobbyInfo.publicIP, out value))
			{
				value = new Ping(lobbyInfo.publicIP);
				pingDic.Add(lobbyInfo.publicIP, value);
			}
			roomInfo.ping = value;
			roomInfoList.Add(roomInfo);
		}
		roomInfoList.Sort(delegate(RoomInfo x, RoomInfo y)
		{
			if (x.progress == y.progress)
			{
				return x.name.CompareTo(y.name);
			}
			return x.progress.CompareTo(y.progress);
		});
		ui.getUI<RoomListUI>().refresh(true);
	}

	

	
	/// <summary>
	/// Rebuilds the list from match descriptions whose names look like "Ann,Fun,3:…". The text
	/// before the first colon is split on commas, giving host Ann, name Fun and 3 rounds. With no
	/// colon or too few parts, the exception is swallowed, and the entry keeps whatever fields were
	/// set before the failure and is still added.
	/// </summary>
	private void onListMatch(List<MatchDesc> matchs)
	{
		roomInfoList.Clear();
		for (int i = 0; i < matchs.Count; i++)
		{
			MatchDesc m = matchs[i];
			RoomInfo roomInfo = new RoomInfo();
			roomInfo.match = m;
			string text = m.name;
			roomInfo.name = m.name;
			try
			{
				text = text.Substring(0, text.IndexOf(":"));
				string[] array = text.Split(',');
				roomInfo.hostPlayer = array[0];
				roomInfo.name = array[1];
				roomInfo.playerCountMax = m.maxSize;
				roomInfo.playerCount = m.currentSize;
				roomInfo.roundCount = int.Parse(array[2]);
			}
			catch (Exception)
			{
			}
			roomInfoList.Add(roomInfo);
		}
		ui.getUI<RoomListUI>().refresh(true);
	}

	

	
	public void joinMatch(RoomInfo roomInfo)
	{
		SteamLobbyInfo lobbyInfo = roomInfo.lobbyInfo;
		steam.lobby.joinLobby(lobbyInfo);
		WaitingPanel waitingPanel = ui.getUI<WaitingPanel>();
		// Cancelling the waiting panel runs onJoinCancel, which stops NAT work and leaves the
		// lobby.
		waitingPanel.set(getStr("ui_lobby_joinRoomIng"), onJoinCancel);
		waitingPanel.show();
	}

	

	
	private void onJoinCancel()
	{
		net.natHelper.stopPortForwarding();
		net.natHelper.StopPunchingThrough();
		onJoinRoomInterrupt();
		steam.lobby.leaveLobby();
	}

	

	
	private void onEnterLobby(SteamLobbyInfo lobbyInfo, int steamError)
	{
		// Only steamError 1 can lead to a connection. Even then, the join is rejected if the lobby
		// has no host, has already started, or is full.
		if (steamError == 1)
		{
			if (!lobbyInfo.hasHost)
			{
				WarningUI warningUI = ui.getUI<WarningUI>();
				warningUI.set(getStr("ui_warning_roomClosed"));
				warningUI.show();
				onJoinRoomInterrupt();
				steam.lobby.leaveLobby();
				// Remembered as closed so later list refreshes hide it.
				closedRoomList.Add(lobbyInfo.LobbyID.m_SteamID);
				removeRoom(lobbyInfo);
			}
			else if (lobbyInfo.isStarted)
			{
				WarningUI warningUI = ui.getUI<WarningUI>();
				warningUI.set(getStr("ui_warning_gameAlreadyStart"));
				warningUI.show();
				onJoinRoomInterrupt();
				steam.lobby.leaveLobby();
				refreshRoom(lobbyInfo);
			}
			else if (lobbyInfo.playerCount >= lobbyInfo.playerCountMax)
			{
				WarningUI warningUI = ui.getUI<WarningUI>();
				warningUI.set(getStr("ui_roomList_error_full_up"));
				warningUI.show();
				onJoinRoomInterrupt();
				steam.lobby.leaveLobby();
				refreshRoom(lobbyInfo);
			}
			else
			{
				// The guid string is parsed back to the ulong written by onCreateLobby from
				// natHelper.guid.
				net.StartClientAll(lobbyInfo.publicIP, lobbyInfo.internalIP, ulong.Parse(lobbyInfo.guid));
			}
		}
		else
		{
			// Any other error code also marks the lobby closed and removes it from the list; the
			// lobby is left in both cases.
			if (steamError == 2)
			{
				WarningUI warningUI = ui.getUI<WarningUI>();
				warningUI.set(getStr("ui_warning_roomClosed"));
				warningUI.show();
				onJoinRoomInterrupt();
				removeRoom(lobbyInfo);
				closedRoomList.Add(lobbyInfo.LobbyID.m_SteamID);
			}
			else
			{
				WarningUI warningUI = ui.getUI<WarningUI>();
				warningUI.set(getStr("Enter Steam Lobby Error : " + steamError));
				warningUI.show();
				onJoinRoomInterrupt();
				closedRoomList.Add(lobbyInfo.LobbyID.m_SteamID);
				removeRoom(lobbyInfo);
			}
			steam.lobby.leaveLobby();
		}
	}

	

	
	private void onJoinInvite(SteamLobbyInfo lobbyInfo)
	{
		steam.lobby.joinLobby(lobbyInfo);
	}

	

	
	private void onHostLeave()
	{
		// A host leaving the Steam lobby follows the same path as a network disconnect.
		onClientDisconnect();
	}

	

	
	public void systemSay(string str)
	{
		myClientPlayer.systemSay(str);
	}

	

	
	public void onSystemSay(string str)
	{
		// A newline goes in only between entries, so the log never starts with one.
		if (chatString.Length == 0)
		{
			chatString.Append(str);
		}
		else
		{
			chatString.Append("\n" + str);
		}
		ui.getUI<RoomCharUI>().onChatTextChange(str);
		ui.getUI<InGameChatUI>().onChatTextChange(str);
		SoundRequest soundRequest = new SoundRequest();
		soundRequest.name = "system_dialogueBubble_use";
		soundMod.play(soundRequest);
	}

	

	
	public void say(string str)
	{
		myClientPlayer.say(str);
	}

	

	
	



	
	public void onPlayerSay(ClientPlayer player, string str)
	{
		string userName = player.userName;
		string line = string.Format("{0} : {1}", userName, str);
		// Same log format as system messages but prefixed "name : ", and the sound plays at a
		// fixed 1.5 pitch.
		if (chatString.Length == 0)
		{
			chatString.AppendFormat("{0} : {1}", userName, str);
		}
		else
		{
			chatString.AppendFormat("\n{0} : {1}", userName, str);
		}
		ui.getUI<RoomCharUI>().onChatTextChange(line);
		ui.getUI<InGameChatUI>().onChatTextChange(line);
		SoundRequest soundRequest = new SoundRequest();
		soundRequest.name = "system_dialogueBubble_use";
		soundRequest.pitch = 1.5f;
		soundRequest.floatPitch = false;
		soundMod.play(soundRequest);
	}

	

	
	public void refreshPlayerList()
	{
		ui.getUI<RoomCharUI>().onRefreshPlayerList();
		// The published member count includes robots.
		steam.lobby.setRoomMembers(lobbyPlayerList.Count + robotCount);
		bool allReady = true;
		for (int i = 0; i < lobbyPlayerList.Count; i++)
		{
			if (!lobbyPlayerList[i].isReady)
			{
				allReady = false;
				break;
			}
		}
		// Starts the countdown only on the server when every human is ready, humans plus robots
		// equal playerCount, and there are at least 2 humans. With playerCount 4, 2 ready humans
		// and 2 robots start it, but 1 human and 3 robots do not.
		if (isServer && allReady && lobbyPlayerList.Count + robotCount == playerCount && lobbyPlayerList.Count > 1)
		{
			myApp.lobbyModule.startCountDown();
		}
	}

	

	
	public void setReady(bool b)
	{
		if (!(myClientPlayer == null))
		{
			myClientPlayer.setReady(b);
		}
	}

	

	
	private void onLobbyServerPlayersReady()
	{
	}

	

	
	public void closeRoom()
	{
		NetworkServer.SetAllClientsNotReady();
		if (isServer)
		{
			net.StopHost();
		}
		else
		{
			net.StopClient();
			NetworkClient.ShutdownAll();
			// A client that was in a room restarts a local host after 0.2 s with isResetingNet
			// set; onStartHost then stops it again.
			if (isInRoom)
			{
				invoke(delegate
				{
					isResetingNet = true;
					((NetworkManager)net).StartHost();
				}, 0.2f);
			}
		}
		// Leaving resets room state whether host or client: the Steam lobby, robots, countdown,
		// game mode, ready flags and chat.
		isInRoom = false;
		steam.lobby.leaveLobby();
		robotCount = 0;
		onJoinRoomInterrupt();
		StartCountDownUI startCountDownUI = ui.getUI<StartCountDownUI>();
		startCountDownUI.hide();
		_isStartCountDown = false;
		myApp.gameMode = GameMode.normal;
		if (myClientPlayer != null)
		{
			myClientPlayer.NetworkisReady = false;
		}
		ui.getUI<HeroPickUI>().setReady(false);
		ui.getUI<RoomCharUI>().clearChatText();
		ui.getUI<InGameChatUI>().clearChatText();
		chatString = new StringBuilder();
	}

	

	
	private void onJoinRoomInterrupt()
	{
		ui.getUI<RoomListUI>().enableJoinButton();
		WaitingPanel waitingPanel = ui.getUI<WaitingPanel>();
		waitingPanel.hide();
	}

	

	
	public void backToLobby()
	{
		// Inside a normal-mode room, returning goes to room page 16, and the server clears the
		// started mark so the room shows as open again.
		if (isInRoom && myApp.gameMode == GameMode.normal)
		{
			ui.switchPage(16);
			if (isServer)
			{
				steam.lobby.setRoomStarted(false);
			}
		}
		else if (lastPage == 10)
		{
			ui.switchPage(10);
		}
		else if (lastPage == 15)
		{
			ui.switchPage(15);
		}
		else if (lastPage == 16 || lastPage == 14)
		{
			ui.switchPage(14);
		}
		else if (lastPage == 23)
		{
			ui.switchPage(10);
		}
		else
		{
			ui.switchPage(14);
		}
		expel = ExpelType.disconnect;
		isInFinalPage = false;
	}

	

	
	public void setPreferHero(int index)
	{
		myApp.playerAccount.setPreferHeroIndex(index);
	}

	

	
	public bool addRobot()
	{
		// Refuses when humans plus robots already fill playerCount.
		if (lobbyPlayerList.Count + robotCount >= playerCount)
		{
			return false;
		}
		robotCount++;
		syncRoomState();
		steam.lobby.setRoomMembers(lobbyPlayerList.Count + robotCount);
		return true;
	}

	

	
	public void reduceRobot()
	{
		if (robotCount > 0)
		{
			robotCount--;
			syncRoomState();
			steam.lobby.setRoomMembers(lobbyPlayerList.Count + robotCount);
		}
	}

	

	
	public void syncRoomState()
	{
		// Counts are sent as bytes, so values only survive within 0 to 255.
		myClientPlayer.changeRoomState(roomName, (byte)playerCount, (byte)roundCount, (byte)robotCount, isPrivateGame);
	}
}
