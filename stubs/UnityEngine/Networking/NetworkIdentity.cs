// Stand-in for Unity's UnityEngine.Networking.NetworkIdentity and NetworkInstanceId (written from the game's calls).
namespace UnityEngine.Networking
{
    public struct NetworkInstanceId
    {
        public NetworkInstanceId(uint value) { Value = value; }
        public uint Value { get; }
        public override string ToString() => Value.ToString();
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        public bool localPlayerAuthority;
        internal bool sceneObject;

        public NetworkInstanceId netId { get; internal set; }
        public bool isServer => netId.Value != 0 && NetworkServer.active;
        public bool isClient => netId.Value != 0 && NetworkClient.active;
        public bool isLocalPlayer { get; internal set; }
        public bool hasAuthority { get; internal set; }
        public NetworkConnection connectionToClient { get; internal set; }
        public NetworkConnection connectionToServer { get; internal set; }
        public NetworkConnection clientAuthorityOwner { get; private set; }
        public short playerControllerId { get; internal set; } = -1;

        // The host's own client holds authority over what it is given; a remote client's object is not ours.
        public bool AssignClientAuthority(NetworkConnection conn)
        {
            // Only an existing owner makes this fail here, while Unity also refuses when called
            // off the server or on an object without localPlayerAuthority.
            if (clientAuthorityOwner != null)
            {
                Debug.LogError("AssignClientAuthority for " + gameObject + " already has an owner. Use RemoveClientAuthority() first.");
                return false;
            }
            clientAuthorityOwner = conn;
            hasAuthority = conn == NetworkServer.localConnection;
            return true;
        }

        public bool RemoveClientAuthority(NetworkConnection conn)
        {
            if (clientAuthorityOwner != conn)
            {
                Debug.LogError("RemoveClientAuthority for " + gameObject + " has different owner.");
                return false;
            }
            clientAuthorityOwner = null;
            hasAuthority = !localPlayerAuthority;
            return true;
        }

        internal void ResetState()
        {
            netId = default;
            isLocalPlayer = hasAuthority = sceneObject = false;
            connectionToClient = connectionToServer = clientAuthorityOwner = null;
            playerControllerId = -1;
        }
    }
}
