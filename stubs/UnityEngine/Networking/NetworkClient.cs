// Stand-in for Unity's UnityEngine.Networking.NetworkClient (written from the game's calls).
namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        public static bool active { get; internal set; }
        public NetworkConnection connection;

        public static void ShutdownAll() => active = false;
    }
}
