/*
 * Serialises ItemInfo as kindID, then value as a 16-bit integer, then isNull, and reading must
 * keep the same order. Reading always builds a new ItemInfo, so ItemInfo.NULL arrives as a new
 * object with isNull true.
 */
using UnityEngine.Networking;

namespace Unity
{
    // UNET weaver產生的序列化:依序寫入ItemInfo的欄位
    public static class GeneratedNetworkCode
    {
        public static ItemInfo _ReadItemInfo_None(NetworkReader reader)
        {
            ItemInfo item = new ItemInfo();
            item.kindID = reader.ReadString();
            item.value = reader.ReadInt16();
            item.isNull = reader.ReadBoolean();
            return item;
        }

        public static void _WriteItemInfo_None(NetworkWriter writer, ItemInfo value)
        {
            writer.Write(value.kindID);
            writer.Write(value.value);
            writer.Write(value.isNull);
        }
    }
}
