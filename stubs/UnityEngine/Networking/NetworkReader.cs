// Stand-in for Unity's UnityEngine.Networking.NetworkReader (written from the game's calls): reads NetworkWriter's bytes back.
using System.IO;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        readonly BinaryReader r;

        public NetworkReader(byte[] buffer) { r = new BinaryReader(new MemoryStream(buffer)); }
        public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }

        public byte ReadByte() => r.ReadByte();
        public short ReadInt16() => r.ReadInt16();
        public ushort ReadUInt16() => r.ReadUInt16();
        public int ReadInt32() => r.ReadInt32();
        public uint ReadUInt32() => r.ReadUInt32();
        public long ReadInt64() => r.ReadInt64();
        public ulong ReadUInt64() => r.ReadUInt64();
        public float ReadSingle() => r.ReadSingle();
        public bool ReadBoolean() => r.ReadBoolean();
        public string ReadString() => r.ReadString();
        public Vector2 ReadVector2() => new Vector2(r.ReadSingle(), r.ReadSingle());
        public Vector3 ReadVector3() => new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
        public uint ReadPackedUInt32() => (uint)r.Read7BitEncodedInt();
        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());
        public GameObject ReadGameObject() => NetworkServer.FindLocalObject(ReadNetworkId());
        public byte[] ReadBytesAndSize() => r.ReadBytes(r.ReadUInt16());
    }
}
