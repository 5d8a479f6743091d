/*
 * Plain snapshot of one lobby, filled by SteamLobby.getInfo from lobby data and member counts and
 * passed to the lobby callbacks.
 */
using Steamworks;

public class SteamLobbyInfo {
    public CSteamID LobbyID;
    public string name;
    public string hostPlayer;
    public int playerCount;
    public int playerCountMax;
    public int steamPlayerCount;
    public int roundCount;
    public int progress;
    public bool hasHost;
    public bool isStarted;
    public string version;
    public string publicIP;
    public string internalIP;
    public string guid;
}
