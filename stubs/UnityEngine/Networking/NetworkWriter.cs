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
        public byte[] AsArray() => stream.ToArray();

        public void Write(byte value) => w.Write(value);
        public void Write(short value) => w.Write(value);
        public void Write(ushort value) => w.Write(value);
        public void Write(int value) => w.Write(value);
        public void Write(uint value) => w.Write(value);
        public void Write(long value) => w.Write(value);
        public void Write(ulong value) => w.Write(value);
        public void Write(float value) => w.Write(value);
        public void Write(bool value) => w.Write(value);
        public void Write(string value) => w.Write(value ?? "");
        public void Write(Vector2 value) { w.Write(value.x); w.Write(value.y); }
        public void Write(Vector3 value) { w.Write(value.x); w.Write(value.y); w.Write(value.z); }
        public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);

        // A GameObject goes as its NetworkIdentity's netId (0 for none) and is found again by that id.
        public void Write(GameObject value)
        {
            NetworkIdentity id = value == null ? null : value.GetComponent<NetworkIdentity>();
            if (value != null && id == null) Debug.LogWarning("NetworkWriter " + value + " has no NetworkIdentity");
            WritePackedUInt32(id == null ? 0 : id.netId.Value);
        }

        public void WritePackedUInt32(uint value) => w.Write7BitEncodedInt((int)value);
        public void WriteBytesFull(byte[] buffer) => WriteBytesAndSize(buffer, buffer == null ? 0 : buffer.Length);
        public void WriteBytesAndSize(byte[] buffer, int count)
        {
            Write((ushort)count);
            if (count > 0) w.Write(buffer, 0, count);
        }
    }
}
