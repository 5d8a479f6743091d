// Stand-in for Unity's UnityEngine.Networking.NetworkWriter (written from the game's calls): writes real bytes.
using System.IO;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter w;

        public NetworkWriter() { w = new BinaryWriter(stream); }

        public byte[] ToArray() => stream.ToArray();

        public void Write(short value) => w.Write(value);
        public void Write(bool value) => w.Write(value);
        public void Write(string value) => w.Write(value ?? "");
        public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);

        // A GameObject goes as its NetworkIdentity's netId (0 for none) and is found again by that id.
        public void Write(GameObject value)
        {
            NetworkIdentity id = value == null ? null : value.GetComponent<NetworkIdentity>();
            if (value != null && id == null) Debug.LogWarning("NetworkWriter " + value + " has no NetworkIdentity");
            WritePackedUInt32(id == null ? 0 : id.netId.Value);
        }

        public void WritePackedUInt32(uint value) => w.Write7BitEncodedInt((int)value);
    }
}
