// Stand-in for Steamworks.NET's SteamAPI, Callback<T>, CallResult<T> and its handle, enum and callback types (written from the game's calls).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Steamworks
{
    // The local Steam client is always running; callbacks and call results wait in a queue for RunCallbacks.
    public static class SteamAPI
    {
        struct Pending { public ulong call; public object data; public bool ioFailure; }
        static readonly ConcurrentQueue<Pending> queue = new ConcurrentQueue<Pending>();
        internal static readonly Dictionary<Type, List<Action<object>>> callbacks = new Dictionary<Type, List<Action<object>>>();
        internal static readonly Dictionary<ulong, Action<object, bool>> calls = new Dictionary<ulong, Action<object, bool>>();
        static long lastCall;

        public static bool Init() { return true; }

        public static void RunCallbacks()
        {
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out Pending p); n--)
            {
                try
                {
                    if (p.call == 0)
                    {
                        if (callbacks.TryGetValue(p.data.GetType(), out List<Action<object>> list))
                            foreach (Action<object> a in list.ToArray()) a(p.data);
                    }
                    else if (calls.Remove(p.call, out Action<object, bool> a)) a(p.data, p.ioFailure);
                }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }

        // Raises a callback on the next RunCallbacks (also a test's way to play the Steam client's part).
        public static void Post<T>(T data) { queue.Enqueue(new Pending { data = data }); }

        internal static SteamAPICall_t NewCall() { return new SteamAPICall_t((ulong)Interlocked.Increment(ref lastCall)); }
        internal static void Complete(SteamAPICall_t call, object data, bool ioFailure) { queue.Enqueue(new Pending { call = call.m_SteamAPICall, data = data, ioFailure = ioFailure }); }
        /// <summary>
        /// A call made this way finishes on the next RunCallbacks and never with an I/O failure,
        /// where a Steam call result arrives whenever the Steam client answers.
        /// </summary>
        internal static SteamAPICall_t Call(object data) { SteamAPICall_t c = NewCall(); Complete(c, data, false); return c; }
    }

    public sealed class Callback<T>
    {
        public static Callback<T> Create(Action<T> func)
        {
            if (!SteamAPI.callbacks.TryGetValue(typeof(T), out List<Action<object>> list))
                SteamAPI.callbacks[typeof(T)] = list = new List<Action<object>>();
            list.Add(o => func((T)o));
            return new Callback<T>();
        }
    }

    public sealed class CallResult<T>
    {
        Action<T, bool> func;
        ulong handle;

        public static CallResult<T> Create(Action<T, bool> func) { return new CallResult<T> { func = func }; }

        public void Set(SteamAPICall_t call)
        {
            SteamAPI.calls.Remove(handle);
            handle = call.m_SteamAPICall;
            SteamAPI.calls[handle] = (o, io) => func((T)o, io);
        }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public static explicit operator AppId_t(uint value) { return new AppId_t { m_AppId = value }; }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
    }

    public struct HTTPRequestHandle { public uint m_HTTPRequestHandle; }

    /// <summary>
    /// Only the OK result exists here; the Steamworks.NET EResult has many failure codes besides.
    /// </summary>
    public enum EResult { k_EResultOK = 1 }
    public enum EHTTPMethod { k_EHTTPMethodGET = 1, k_EHTTPMethodPOST = 3 }
    public enum ELobbyType { k_ELobbyTypePrivate, k_ELobbyTypeFriendsOnly, k_ELobbyTypePublic }
    public enum ELobbyDistanceFilter { k_ELobbyDistanceFilterClose, k_ELobbyDistanceFilterDefault, k_ELobbyDistanceFilterFar, k_ELobbyDistanceFilterWorldwide }
    public enum EChatRoomEnterResponse { k_EChatRoomEnterResponseSuccess = 1, k_EChatRoomEnterResponseDoesntExist = 2, k_EChatRoomEnterResponseFull = 4 }

    /// <summary>
    /// Carries no fields here; the Steamworks.NET struct names the user and which persona details
    /// changed.
    /// </summary>
    public struct PersonaStateChange_t { }
    /// <summary>
    /// Lacks the request handle, status code and body size that the Steamworks.NET struct carries.
    /// </summary>
    public struct HTTPRequestCompleted_t { public ulong m_ulContextValue; public bool m_bRequestSuccessful; }
    public struct HTTPRequestDataReceived_t { public uint m_cOffset; public uint m_cBytesReceived; }
    public struct MicroTxnAuthorizationResponse_t { public uint m_unAppID; public ulong m_ulOrderID; public byte m_bAuthorized; }
    public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; public uint m_EChatRoomEnterResponse; }
    public struct LobbyMatchList_t { public uint m_nLobbiesMatching; }
    public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; public CSteamID m_steamIDFriend; }
}
