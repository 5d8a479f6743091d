/*
 * Wraps Steam matchmaking lobbies: creating, listing, joining and leaving them, publishing room
 * details as lobby string data, and fetching member avatars. setup binds each async Steam call to
 * a CallResult handler, so it must run before any request. The results arrive only while
 * MySteam.update pumps callbacks, and each handler reports through the public Action fields.
 * lobbyID is the current lobby and every data write targets it. A nonzero hostID turns on a check,
 * once a second, that raises onHostLeave when that member is gone.
 */
using System;
using UnityEngine;
using Steamworks;

public class SteamLobby : SteamModule {
    public Action<SteamLobbyInfo[]> onGetLobbyList;
    public Action onCreateLobby;
    public Action<SteamLobbyInfo> onJoinInvite;
    public Action<SteamLobbyInfo, int> onEnterLobby;
    public Action onHostLeave;

    CallResult<LobbyCreated_t> lobbyCreated;
    CallResult<LobbyMatchList_t> lobbyMatchList;
    CallResult<LobbyEnter_t> lobbyEnter;
    Callback<GameLobbyJoinRequested_t> joinRequested;
    CSteamID lobbyID;
    ulong hostID;   //加入別人的房間時房主的 steam id
    /// <summary>
    /// Seconds since the last host check. It only grows while hostID is nonzero, because the || in
    /// update stops before the addition.
    /// </summary>
    float checkHostTimer;

    public override void setup() {
        lobbyCreated = CallResult<LobbyCreated_t>.Create(onLobbyCreated);
        lobbyMatchList = CallResult<LobbyMatchList_t>.Create(onLobbyMatchList);
        lobbyEnter = CallResult<LobbyEnter_t>.Create(onLobbyEnter);
        joinRequested = Callback<GameLobbyJoinRequested_t>.Create(onJoinRequested);
    }

    public override void update() {
        base.update();
        // With hostID 0 the timer is not advanced. Otherwise the check runs once the timer reaches
        // 1 second, e.g. about every 60 frames at 60 fps.
        if(hostID == 0 || (checkHostTimer += Time.deltaTime) < 1)
            return;
        checkHostTimer = 0;
        if(!hasMember(lobbyID, hostID)) {
            // Cleared before the callback so the departure is reported once rather than every
            // second.
            hostID = 0;
            if(onHostLeave != null)
                onHostLeave();
        }
    }

    public void createLobby(int maxMembers, string text) {
        // Any text other than exactly "friendsOnly" gives a public lobby.
        ELobbyType type = text == "friendsOnly" ? ELobbyType.k_ELobbyTypeFriendsOnly : ELobbyType.k_ELobbyTypePublic;
        lobbyCreated.Set(SteamMatchmaking.CreateLobby(type, maxMembers));
    }

    void onLobbyCreated(LobbyCreated_t result, bool ioFailure) {
        // On failure lobbyID and hostID keep their previous values, only a warning is logged, and
        // no callback fires.
        if(ioFailure || result.m_eResult != EResult.k_EResultOK) {
            warning("createLobby faild : " + result.m_eResult);
            return;
        }
        lobbyID = new CSteamID(result.m_ulSteamIDLobby);
        // The creator runs no host-leave check; hostID only becomes nonzero when entering another
        // player's lobby.
        hostID = 0;
        if(onCreateLobby != null)
            onCreateLobby();
    }

    public void requestLobbyList(int distanceFilter) {
        // The int is cast straight to ELobbyDistanceFilter, so callers must pass that enum's
        // numeric values. The filter is added right before the request it applies to.
        SteamMatchmaking.AddRequestLobbyListDistanceFilter((ELobbyDistanceFilter)distanceFilter);
        lobbyMatchList.Set(SteamMatchmaking.RequestLobbyList());
    }

    void onLobbyMatchList(LobbyMatchList_t result, bool ioFailure) {
        // ioFailure is not checked here; the count comes from the result, and each lobby is read
        // by index from Steam's latest list.
        SteamLobbyInfo[] infoArr = new SteamLobbyInfo[result.m_nLobbiesMatching];
        for(int i = 0; i < infoArr.Length; i++)
            infoArr[i] = getInfo(SteamMatchmaking.GetLobbyByIndex(i));
        if(onGetLobbyList != null)
            onGetLobbyList(infoArr);
    }

    public void joinLobby(SteamLobbyInfo info) {
        lobbyEnter.Set(SteamMatchmaking.JoinLobby(info.LobbyID));
    }

    void onLobbyEnter(LobbyEnter_t result, bool ioFailure) {
        CSteamID id = new CSteamID(result.m_ulSteamIDLobby);
        // The raw enum is kept as an int and passed on unchanged, so onEnterLobby also receives
        // failures and must compare the value with success itself.
        int response = (int)result.m_EChatRoomEnterResponse;
        SteamLobbyInfo info = getInfo(id);
        if(response == (int)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess) {
            lobbyID = id;
            // The "hostID" key is written by setLobbyData on the host's side. If that id is not
            // among the members, hostID stays 0 and no host check runs.
            hostID = info.hasHost ? (ulong)getLong(id, "hostID") : 0;
        }
        if(onEnterLobby != null)
            onEnterLobby(info, response);
    }

    void onJoinRequested(GameLobbyJoinRequested_t request) {
        if(onJoinInvite != null)
            onJoinInvite(getInfo(request.m_steamIDLobby));
    }

    public void leaveLobby() {
        SteamMatchmaking.LeaveLobby(lobbyID);
        // A default CSteamID and hostID 0 stop the host check, and later setData calls target this
        // default id.
        lobbyID = new CSteamID();
        hostID = 0;
    }

    public void setLobbyData(SteamLobbyInfo info) {
        setData("name", info.name);
        setData("hostPlayer", info.hostPlayer);
        setData("playerCountMax", info.playerCountMax);
        setData("roundCount", info.roundCount);
        setData("guid", info.guid);
        setData("publicIP", info.publicIP);
        setData("internalIP", info.internalIP);
        setData("version", info.version);
        // The caller's own Steam id, which joiners read back in onLobbyEnter and getInfo to find
        // the host.
        setData("hostID", SteamUser.GetSteamID().m_SteamID);
    }

    public void setRoomMembers(int count) {
        setData("playerCount", count);
    }

    public void setRoomStarted(bool isStarted) {
        // Stored as 1 or 0 because getInfo compares the parsed value with 1.
        setData("isStarted", isStarted ? 1 : 0);
    }

    public void setRoundState(int progress) {
        setData("progress", progress);
    }

    public void showLobbyFriends() {
        SteamFriends.ActivateGameOverlayInviteDialog(lobbyID);
    }

    //房間內玩家的頭像
    public Texture2D getAvatar(string userName) {
        // Members are matched by persona name and the first hit wins. Returns null when no member
        // has that name or the image size cannot be read.
        int count = SteamMatchmaking.GetNumLobbyMembers(lobbyID);
        for(int i = 0; i < count; i++) {
            CSteamID member = SteamMatchmaking.GetLobbyMemberByIndex(lobbyID, i);
            if(SteamFriends.GetFriendPersonaName(member) != userName)
                continue;
            int image = SteamFriends.GetLargeFriendAvatar(member);
            uint width, height;
            if(!SteamUtils.GetImageSize(image, out width, out height))
                return null;
            // Four bytes per pixel for RGBA, e.g. a 184x184 image needs 135424 bytes.
            byte[] data = new byte[width * height * 4];
            SteamUtils.GetImageRGBA(image, data, data.Length);
            Texture2D tex = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false, true);
            tex.LoadRawTextureData(data);
            tex.Apply();
            return tex;
        }
        return null;
    }

    void setData(string key, object value) {
        // Every value is stored as its string form; numeric keys are read back through getLong.
        SteamMatchmaking.SetLobbyData(lobbyID, key, value + "");
    }

    SteamLobbyInfo getInfo(CSteamID id) {
        SteamLobbyInfo info = new SteamLobbyInfo();
        info.LobbyID = id;
        info.name = SteamMatchmaking.GetLobbyData(id, "name");
        info.hostPlayer = SteamMatchmaking.GetLobbyData(id, "hostPlayer");
        info.playerCount = (int)getLong(id, "playerCount");
        info.playerCountMax = (int)getLong(id, "playerCountMax");
        // Counts actual Steam members, unlike playerCount, which is whatever the host last
        // published.
        info.steamPlayerCount = SteamMatchmaking.GetNumLobbyMembers(id);
        info.roundCount = (int)getLong(id, "roundCount");
        info.progress = (int)getLong(id, "progress");
        info.isStarted = getLong(id, "isStarted") == 1;
        // True only when the published host id is currently a member; a missing key parses to 0.
        info.hasHost = hasMember(id, (ulong)getLong(id, "hostID"));
        info.version = SteamMatchmaking.GetLobbyData(id, "version");
        info.publicIP = SteamMatchmaking.GetLobbyData(id, "publicIP");
        info.internalIP = SteamMatchmaking.GetLobbyData(id, "internalIP");
        info.guid = SteamMatchmaking.GetLobbyData(id, "guid");
        return info;
    }

    long getLong(CSteamID id, string key) {
        long value;
        // TryParse leaves 0 when the key is missing or not a number, so absent data reads as 0.
        long.TryParse(SteamMatchmaking.GetLobbyData(id, key), out value);
        return value;
    }

    bool hasMember(CSteamID id, ulong member) {
        // Scans members from last to first and stops at the first matching id.
        for(int i = SteamMatchmaking.GetNumLobbyMembers(id) - 1; i >= 0; i--) {
            if(SteamMatchmaking.GetLobbyMemberByIndex(id, i).m_SteamID == member)
                return true;
        }
        return false;
    }
}
