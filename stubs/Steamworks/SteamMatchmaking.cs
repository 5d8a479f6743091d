// Stand-in for Steamworks.NET's SteamMatchmaking (written from the game's calls): each lobby is a file in the system temp dir
// (owner, type, member limit, members, key/value data), so every process on the machine lists and joins the same lobbies.
// A member whose process has ended is dropped, as Steam drops a client that went away; an empty lobby's file is deleted.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Steamworks
{
    public static class SteamMatchmaking
    {
        class Lobby
        {
            public ulong id, owner;
            public ELobbyType type;
            public int max;
            public List<string> members = new List<string>(); // "steamID pid personaName"
            public Dictionary<string, string> data = new Dictionary<string, string>();
        }

        static readonly string dir = Path.Combine(Path.GetTempPath(), "steamstub-lobbies");
        static readonly List<ulong> found = new List<ulong>();
        static ulong me => SteamUser.GetSteamID().m_SteamID;
        static string myEntry => me + " " + Environment.ProcessId + " " + SteamFriends.GetPersonaName();
        static string file(ulong id) => Path.Combine(dir, id + ".txt");

        static ulong memberID(string entry) => ulong.Parse(entry.Split(' ')[0]);

        static bool alive(string entry)
        {
            try { using (Process p = Process.GetProcessById(int.Parse(entry.Split(' ')[1]))) return !p.HasExited; }
            catch (ArgumentException) { return false; }
        }

        static Lobby load(ulong id)
        {
            string[] lines;
            try { lines = File.ReadAllLines(file(id)); }
            catch (IOException) { return null; }
            Lobby l = new Lobby { id = id };
            bool dropped = false;
            foreach (string line in lines)
            {
                string[] p = line.Split(' ', 2);
                if (p.Length < 2) continue;
                if (p[0] == "owner") l.owner = ulong.Parse(p[1]);
                else if (p[0] == "type") l.type = (ELobbyType)int.Parse(p[1]);
                else if (p[0] == "max") l.max = int.Parse(p[1]);
                else if (p[0] == "data") { string[] kv = p[1].Split('=', 2); l.data[kv[0]] = kv[1]; }
                else if (p[0] == "member" && !alive(p[1])) dropped = true;
                else if (p[0] == "member")
                {
                    l.members.Add(p[1]);
                    SteamFriends.names[memberID(p[1])] = p[1].Split(' ', 3)[2];
                }
            }
            if (dropped) save(l);
            return l.members.Count > 0 ? l : null;
        }

        static void save(Lobby l)
        {
            if (l.members.Count == 0) { File.Delete(file(l.id)); return; }
            if (!l.members.Any(m => memberID(m) == l.owner)) l.owner = memberID(l.members[0]);
            Directory.CreateDirectory(dir);
            string tmp = file(l.id) + "." + Environment.ProcessId;
            // Newlines in lobby data values are stored as spaces, so a value read back can differ
            // from the one set, unlike Steam.
            File.WriteAllLines(tmp, new[] { "owner " + l.owner, "type " + (int)l.type, "max " + l.max }
                .Concat(l.members.Select(m => "member " + m))
                .Concat(l.data.Select(kv => "data " + kv.Key + "=" + kv.Value.Replace('\n', ' '))));
            File.Move(tmp, file(l.id), true);
        }

        public static SteamAPICall_t CreateLobby(ELobbyType type, int maxMembers)
        {
            Lobby l = new Lobby { id = 0x0186000000000000UL | (uint)Random.Shared.Next(), owner = me, type = type, max = maxMembers };
            l.members.Add(myEntry);
            save(l);
            SteamAPICall_t call = SteamAPI.Call(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = l.id });
            SteamAPI.Post(new LobbyEnter_t { m_ulSteamIDLobby = l.id, m_EChatRoomEnterResponse = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess });
            return call;
        }

        /// <summary>
        /// The distance filter is ignored: every public lobby file on this machine is listed.
        /// </summary>
        public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter filter) { }

        public static SteamAPICall_t RequestLobbyList()
        {
            found.Clear();
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir, "*.txt"))
                {
                    Lobby l = load(ulong.Parse(Path.GetFileNameWithoutExtension(f)));
                    if (l != null && l.type == ELobbyType.k_ELobbyTypePublic) found.Add(l.id);
                }
            return SteamAPI.Call(new LobbyMatchList_t { m_nLobbiesMatching = (uint)found.Count });
        }

        public static CSteamID GetLobbyByIndex(int index) { return new CSteamID(index < found.Count ? found[index] : 0); }

        public static SteamAPICall_t JoinLobby(CSteamID lobby)
        {
            Lobby l = load(lobby.m_SteamID);
            EChatRoomEnterResponse r = l == null ? EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist
                : l.members.Count >= l.max ? EChatRoomEnterResponse.k_EChatRoomEnterResponseFull : EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
            if (r == EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess)
            {
                l.members.Add(myEntry);
                save(l);
            }
            return SteamAPI.Call(new LobbyEnter_t { m_ulSteamIDLobby = lobby.m_SteamID, m_EChatRoomEnterResponse = (uint)r });
        }

        public static void LeaveLobby(CSteamID lobby)
        {
            Lobby l = load(lobby.m_SteamID);
            if (l != null && l.members.Remove(myEntry)) save(l);
        }

        // Only the owner sets lobby data.
        public static bool SetLobbyData(CSteamID lobby, string key, string value)
        {
            // No LobbyDataUpdate_t callback follows here, where Steam notifies the lobby's members
            // of each change.
            Lobby l = load(lobby.m_SteamID);
            if (l == null || l.owner != me) return false;
            l.data[key] = value;
            save(l);
            return true;
        }

        public static string GetLobbyData(CSteamID lobby, string key)
        {
            Lobby l = load(lobby.m_SteamID);
            return l != null && l.data.TryGetValue(key, out string v) ? v : "";
        }

        /// <summary>
        /// Counts the members of any lobby file, even one this process has not joined; Steam gives
        /// the count only to lobby members.
        /// </summary>
        public static int GetNumLobbyMembers(CSteamID lobby) { Lobby l = load(lobby.m_SteamID); return l == null ? 0 : l.members.Count; }

        public static CSteamID GetLobbyMemberByIndex(CSteamID lobby, int index)
        {
            Lobby l = load(lobby.m_SteamID);
            return new CSteamID(l != null && index < l.members.Count ? memberID(l.members[index]) : 0);
        }
    }
}
