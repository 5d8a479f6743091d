/*
 * Holds one row of the room browser, filled from either a Steam lobby or a match description.
 */
using UnityEngine;
using UnityEngine.Networking.Match;

public class RoomInfo
{
	

	
	public MatchDesc match;

	

	
	public SteamLobbyInfo lobbyInfo;

	

	
	public string ip;

	

	
	public int port;

	

	
	public ushort index;

	

	
	public string hostPlayer;

	

	
	public string name;

	

	
	public int playerCount;

	

	
	public int playerCountMax;

	

	
	public int initPlayerCountMax;

	

	
	public int roundCount;

	

	
	public bool isQuickMatch;

	

	
	public bool isMine;

	

	
	public int progress;

	

	
	public Ping ping;

	

	
	public bool isClosed;

	

	
	/// <summary>
	/// Any progress above 0 counts as started.
	/// </summary>
	public bool isStarted
	{
		get
		{
			return progress > 0;
		}
	}
}
