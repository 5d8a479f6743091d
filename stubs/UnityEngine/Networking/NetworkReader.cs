// Stand-in for Unity's UnityEngine.Networking.NetworkReader (written from the game's calls): reads NetworkWriter's bytes back.
using System.IO;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        readonly BinaryReader r;

        public NetworkReader(byte[] buffer) { r = new BinaryReader(new MemoryStream(buffer)); }
        public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }

        public short ReadInt16() => r.ReadInt16();
        public bool ReadBoolean() => r.ReadBoolean();
        public string ReadString() => r.ReadString();
        /// <summary>
        /// This reads .NET's 7-bit encoding, not Unity's own packed format, so only this stub's
        /// writer produces matching bytes.
        /// </summary>
        public uint ReadPackedUInt32() => (uint)r.Read7BitEncodedInt();
        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());
        public GameObject ReadGameObject() => NetworkServer.FindLocalObject(ReadNetworkId());
    }
}
