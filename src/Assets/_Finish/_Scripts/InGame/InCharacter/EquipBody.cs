/*
 * Keeps a creature's five equipment slots, three scroll slots followed by two equip slots, along
 * with the buffs those items grant. Server-side calls (wear, destroyEquip, upgrade) first
 * reconcile buffs through refreshBuff while the slot array still holds the old item. They then
 * broadcast the slot through Rpc_syncSlot, which writes the array and fires onRefresh on each
 * client. clear goes from a client through Cmd_clear to the server, which removes buffs and
 * empties the slots, and then Rpc_clear empties them everywhere.
 */
using System;
using UnityEngine;
 using UnityEngine.Networking;
 public class EquipBody : SubModule
 {
     public const int SCROLL_SLOT_COUNT = 3;
     public const int EQUIP_SLOT_COUNT = 2;
     public EquipSlot[] equipSlotArr;
     private Creature crt;
     /// <summary>
     /// Invoked after each slot change received by RPC so subscribers can react.
     /// </summary>
     public Action onRefresh;
     private static int kRpcRpc_syncSlot;
     private static int kCmdCmd_clear;
     private static int kRpcRpc_clear;
     private void refresh()
     {
         if (this.onRefresh != null)
         {
             this.onRefresh();
         }
     }
     protected override void awake()
     {
         base.awake();
         // Three plus two gives five slots; the type and index pairs set below must agree with
         // getSlotIndex.
         this.equipSlotArr = new EquipSlot[SCROLL_SLOT_COUNT + EQUIP_SLOT_COUNT];
         for (int i = 0; i < this.equipSlotArr.Length; i++)
         {
             this.equipSlotArr[i] = new EquipSlot();
         }
         this.equipSlotArr[0].type = EquipPart.Scroll;
         this.equipSlotArr[0].index = 0;
         this.equipSlotArr[1].type = EquipPart.Scroll;
         this.equipSlotArr[1].index = 1;
         this.equipSlotArr[2].type = EquipPart.Scroll;
         this.equipSlotArr[2].index = 2;
         this.equipSlotArr[3].type = EquipPart.Equip;
         this.equipSlotArr[3].index = 0;
         this.equipSlotArr[4].type = EquipPart.Equip;
         this.equipSlotArr[4].index = 1;
     }
     protected override void start()
     {
         base.start();
         // crt is taken in start because refreshBuff needs its buffSub.
         this.crt = (this.owner as Creature);
     }
     private void syncSlot(byte slotIndex, ItemInfo item)
     {
         // Empty slots travel as the ItemInfo.NULL value; Rpc_syncSlot turns any isNull item back
         // into null.
         if (item == null)
         {
             item = ItemInfo.NULL;
         }
         this.CallRpc_syncSlot(slotIndex, item);
     }
     [ClientRpc]
     private void Rpc_syncSlot(byte slotIndex, ItemInfo item)
     {
         if (item.isNull)
         {
             item = null;
         }
         // This is where a slot is actually assigned for wear, destroyEquip and upgrade; those
         // methods never assign slots themselves.
         this.equipSlotArr[slotIndex].item = item;
         this.refresh();
     }
     public static int getSlotIndex(EquipPart type, int index)
     {
         if (type == EquipPart.Scroll)
         {
             // Flat layout: scrolls map to 0 to 2 and equips add 3, so (Equip, 1) gives 4; any
             // other part gives -1.
             return index;
         }
         if (type == EquipPart.Equip)
         {
             return index + SCROLL_SLOT_COUNT;
         }
         return -1;
     }
     public void strip(EquipPart type, int index)
     {
     }
     public void destroyEquip(EquipPart type, int index)
     {
         if (base.isNotServer)
         {
             return;
         }
         int slotIndex = EquipBody.getSlotIndex(type, index);
         this.destroyEquip(slotIndex);
     }
     public void destroyEquip(ItemInfo itemInfo)
     {
         if (base.isNotServer)
         {
             return;
         }
         for (int i = 0; i < this.equipSlotArr.Length; i++)
         {
             // Matches by reference and clears every slot holding that object.
             if (this.equipSlotArr[i].item == itemInfo)
             {
                 this.destroyEquip(i);
             }
         }
     }
     public void destroyEquip(int slotIndex)
     {
         if (base.isNotServer)
         {
             return;
         }
         // Checks the slot object, not its item. An empty slot yields refreshBuff(null, null),
         // which changes nothing, followed by a null sync.
         if (this.equipSlotArr[slotIndex] == null)
         {
             return;
         }
         ItemInfo itemInfo = this.equipSlotArr[slotIndex].item;
         this.refreshBuff(itemInfo, null);
         this.syncSlot((byte)slotIndex, null);
     }
     public void wear(ItemInfo itemInfo, int index)
     {
         if (base.isNotServer)
         {
             return;
         }
         EquipData equipData = itemInfo.data as EquipData;
         // A negative index asks for the first free slot of the item's part. With scrolls in 0 and
         // 1, index becomes 2. With equip slot 0 taken, index becomes 1, which maps to flat slot
         // 4.
         if (index < 0)
         {
             if (equipData.part == EquipPart.Scroll)
             {
                 for (int i = 0; i < SCROLL_SLOT_COUNT; i++)
                 {
                     if (this.getEquip(EquipPart.Scroll, i) == null)
                     {
                         index = i;
                         break;
                     }
                 }
             }
             else if (equipData.part == EquipPart.Equip)
             {
                 for (int j = 0; j < EQUIP_SLOT_COUNT; j++)
                 {
                     if (this.getEquip(EquipPart.Equip, j) == null)
                     {
                         index = j;
                         break;
                     }
                 }
             }
         }
         // If no slot of that part is free, the item is not worn.
         if (index < 0)
         {
             return;
         }
         int slotIndex = EquipBody.getSlotIndex(equipData.part, index);
         ItemInfo oldItem = this.equipSlotArr[slotIndex].item;
         // Buffs are reconciled before the sync so refreshBuff still sees oldItem in the array and
         // can skip it.
         this.refreshBuff(oldItem, itemInfo);
         this.syncSlot((byte)slotIndex, itemInfo);
     }
     /// <summary>
     /// newLevel is written only when a matching item is raised; otherwise the caller's value stays
     /// as passed.
     /// </summary>
     public void upgrade(EquipPart type, string id, ref int newLevel)
     {
         if (base.isNotServer)
         {
             return;
         }
         for (int i = 0; i < this.equipSlotArr.Length; i++)
         {
             EquipSlot equipSlot = this.equipSlotArr[i];
             ItemInfo item = equipSlot.item;
             if (item != null)
             {
                 if (equipSlot.type == type)
                 {
                     if (type == EquipPart.Scroll)
                     {
                         // For scrolls, item.value holds a skill data index. The next level is
                         // read from the group's dataArr at level + 1, and its index replaces
                         // item.value.
                         SkillData skillData = data.getSkillData((ushort)item.value);
                         if (skillData.skillName == id && skillData.level < skillData.levelMax)
                         {
                             SkillData nextData = skillData.group.dataArr[skillData.level + 1];
                             item.value = (short)nextData.index;
                             newLevel = nextData.level;
                             this.syncSlot((byte)i, item);
                         }
                     }
                     else if (type == EquipPart.Equip && item.kindID == id)
                     {
                         EquipData equipData = item.data as EquipData;
                         if (!string.IsNullOrEmpty(equipData.buffName))
                         {
                             BuffData buffData = data.getBuffData(equipData.buffName);
                             // An equip's level is its item.value, capped at the buff's effect
                             // count minus one, so 4 effects allow levels 0 to 3.
                             int maxLevel = buffData.effects.Length - 1;
                             if (item.value < maxLevel)
                             {
                                 ItemInfo oldItem = null;
                                 if (item != null)
                                 {
                                     // The clone keeps the pre-upgrade level. Because it is a
                                     // separate object, refreshBuff's loop still counts the real
                                     // item at its new level, so going from 2 to 3 yields acc 3.
                                     oldItem = item.clone();
                                 }
                                 item.value += 1;
                                 newLevel = item.value;
                                 this.refreshBuff(oldItem, item);
                                 this.syncSlot((byte)i, item);
                             }
                         }
                     }
                 }
             }
         }
     }
     /// <summary>
     /// Runs on the server before the slot array changes. When both items carry the same buff, it
     /// sets the buff level to the highest among newItem and the other worn items. Otherwise it
     /// first drops the old item's share, lowering the buff to the highest remaining holder or
     /// removing it when none is left. It then adds the new item's share, keeping the higher of the
     /// current acc and the new item's level.
     /// </summary>
     private void refreshBuff(ItemInfo oldItem, ItemInfo newItem)
     {
         if (base.isNotServer)
         {
             return;
         }
         BuffSubModule buffSub = this.crt.buffSub;
         if (oldItem != null && newItem != null)
         {
             EquipData oldData = oldItem.data as EquipData;
             EquipData newData = newItem.data as EquipData;
             if (!string.IsNullOrEmpty(oldData.buffName) && oldData.buffName == newData.buffName)
             {
                 string buffName = oldData.buffName;
                 int level = newItem.value;
                 for (int i = 0; i < this.equipSlotArr.Length; i++)
                 {
                     ItemInfo item = this.equipSlotArr[i].item;
                     if (item != null && item != oldItem)
                     {
                         EquipData itemData = item.data as EquipData;
                         if (itemData.buffName == buffName)
                         {
                             // With the buff worn at 1 and 3, replacing the 3 with a same-buff
                             // item at 2 skips oldItem and gives max(1, 2) = 2.
                             level = Mathf.Max(item.value, level);
                         }
                     }
                 }
                 buffSub.setBuffAcc(buffName, level);
                 return;
             }
         }
         if (oldItem != null)
         {
             EquipData oldData = oldItem.data as EquipData;
             string buffName = oldData.buffName;
             if (!string.IsNullOrEmpty(buffName))
             {
                 bool isStillWorn = false;
                 int level = 0;
                 for (int j = 0; j < this.equipSlotArr.Length; j++)
                 {
                     ItemInfo item = this.equipSlotArr[j].item;
                     if (item != null && item != oldItem)
                     {
                         EquipData itemData = item.data as EquipData;
                         if (itemData.buffName == buffName)
                         {
                             isStillWorn = true;
                             level = Mathf.Max(item.value, level);
                         }
                     }
                 }
                 // If two items grant the buff at levels 1 and 3, removing the 3 leaves the other,
                 // so acc drops to 1 rather than the buff being removed.
                 if (isStillWorn)
                 {
                     buffSub.setBuffAcc(buffName, level);
                 }
                 else
                 {
                     buffSub.removeBuff(buffName);
                 }
             }
         }
         if (newItem != null)
         {
             EquipData newData = newItem.data as EquipData;
             string buffName = newData.buffName;
             if (!string.IsNullOrEmpty(buffName))
             {
                 Buff buff = buffSub.getBuff(buffName);
                 if (buff != null)
                 {
                     // An existing buff keeps the higher level, so acc 2 with an item level of 1
                     // stays at 2.
                     int level = Mathf.Max(buff.acc, newItem.value);
                     buffSub.setBuffAcc(buffName, level);
                 }
                 else
                 {
                     buff = myGame.buffModule.createBuff(buffName, this.owner, newItem.value, 99);
                     buffSub.addBuff(buff);
                 }
             }
         }
     }
     public void switchSlot(int source, int target)
     {
         // Swaps only two distinct slots of the same part where at least one is filled. Both slots
         // are then broadcast, and those sends go out only while the server is active.
         if (source != target && (this.equipSlotArr[source].item != null || this.equipSlotArr[target].item != null))
         {
             if (this.equipSlotArr[source].type == this.equipSlotArr[target].type)
             {
                 ItemInfo item = this.equipSlotArr[target].item;
                 this.equipSlotArr[target].item = this.equipSlotArr[source].item;
                 this.equipSlotArr[source].item = item;
                 this.syncSlot((byte)source, this.equipSlotArr[source].item);
                 this.syncSlot((byte)target, this.equipSlotArr[target].item);
             }
         }
     }
     public ItemInfo getEquip(EquipPart type, int index)
     {
         int slotIndex = EquipBody.getSlotIndex(type, index);
         return this.equipSlotArr[slotIndex].item;
     }
     public ItemInfo getEquip(string id)
     {
         for (int i = 0; i < this.equipSlotArr.Length; i++)
         {
             if (this.equipSlotArr[i].item != null && this.equipSlotArr[i].item.kindID == id)
             {
                 return this.equipSlotArr[i].item;
             }
         }
         return null;
     }
     public ItemInfo getScroll(string id)
     {
         // Level 0 data is fetched only to reach the skill's group; a scroll matches when its
         // item.value equals the index of any level in that group.
         SkillData skillData = data.getSkillData(id, 0);
         for (int i = 0; i < this.equipSlotArr.Length; i++)
         {
             if (this.equipSlotArr[i].type == EquipPart.Scroll)
             {
                 ItemInfo item = this.equipSlotArr[i].item;
                 if (item != null)
                 {
                     SkillDataGroup group = skillData.group;
                     for (int j = 0; j < group.dataArr.Length; j++)
                     {
                         if (item.value == group.dataArr[j].index)
                         {
                             return item;
                         }
                     }
                 }
             }
         }
         return null;
     }
     public void clear()
     {
        // Routed through the server so buffs are removed there before every client empties its
        // slots.
        this.CallCmd_clear();
     }
     [Command]
     private void Cmd_clear()
     {
         for (int i = 0; i < this.equipSlotArr.Length; i++)
         {
             if (this.equipSlotArr[i].item != null)
             {
                 // Slots are emptied one at a time, so refreshBuff sees only the items not yet
                 // cleared. Two items sharing a buff first lower it to the other item's level, and
                 // the second removal drops it.
                 this.refreshBuff(this.equipSlotArr[i].item, null);
                 this.equipSlotArr[i].item = null;
             }
         }
         this.CallRpc_clear();
     }
     [ClientRpc]
     private void Rpc_clear()
     {
         for (int i = 0; i < this.equipSlotArr.Length; i++)
         {
             this.equipSlotArr[i].item = null;
         }
         this.refresh();
     }
    #region UNetVersion

    void UNetVersion()
    {
    }


    protected static void InvokeCmdCmd_clear(NetworkBehaviour obj, NetworkReader reader)
{
    if (!NetworkServer.active)
    {
        Debug.LogError("Command Cmd_clear called on client.");
        return;
    }
    ((EquipBody)obj).Cmd_clear();
}

public void CallCmd_clear()
{
    if (!NetworkClient.active)
    {
        Debug.LogError("Command function Cmd_clear called on server.");
        return;
    }

    // On a host the command runs directly instead of being sent.
    if (isServer)
    {
        Cmd_clear();
        return;
    }

    // Writes the message header (type 5 is UNet's command type), the command id and this object's
    // netId.
    NetworkWriter networkWriter = new NetworkWriter();
    networkWriter.Write((short)0);
    networkWriter.Write((short)5);
    networkWriter.WritePackedUInt32((uint)kCmdCmd_clear);
    networkWriter.Write(GetComponent<NetworkIdentity>().netId);
    base.SendCommandInternal(networkWriter, 0, "Cmd_clear");
}

/// <summary>
/// Client-side dispatcher: it reads the slot index as a packed uint narrowed to byte, then the
/// ItemInfo, in the same order CallRpc_syncSlot writes them.
/// </summary>
protected static void InvokeRpcRpc_syncSlot(NetworkBehaviour obj, NetworkReader reader)
{
    if (!NetworkClient.active)
    {
        Debug.LogError("RPC Rpc_syncSlot called on server.");
        return;
    }
    ((EquipBody)obj).Rpc_syncSlot((byte)reader.ReadPackedUInt32(), Unity.GeneratedNetworkCode._ReadItemInfo_None(reader));
}

protected static void InvokeRpcRpc_clear(NetworkBehaviour obj, NetworkReader reader)
{
    if (!NetworkClient.active)
    {
        Debug.LogError("RPC Rpc_clear called on server.");
        return;
    }
    ((EquipBody)obj).Rpc_clear();
}

public void CallRpc_syncSlot(byte slotIndex, ItemInfo item)
{
    if (!NetworkServer.active)
    {
        Debug.LogError("RPC Function Rpc_syncSlot called on client.");
        return;
    }

    NetworkWriter networkWriter = new NetworkWriter();
    networkWriter.Write((short)0);
    networkWriter.Write((short)2);
    networkWriter.WritePackedUInt32((uint)kRpcRpc_syncSlot);
    networkWriter.Write(GetComponent<NetworkIdentity>().netId);
    networkWriter.WritePackedUInt32((uint)slotIndex);
    Unity.GeneratedNetworkCode._WriteItemInfo_None(networkWriter, item);
    SendRPCInternal(networkWriter, 0, "Rpc_syncSlot");
}

public void CallRpc_clear()
{
    if (!NetworkServer.active)
    {
        Debug.LogError("RPC Function Rpc_clear called on client.");
        return;
    }

    NetworkWriter networkWriter = new NetworkWriter();
    networkWriter.Write((short)0);
    networkWriter.Write((short)2);
    networkWriter.WritePackedUInt32((uint)kRpcRpc_clear);
    networkWriter.Write(GetComponent<NetworkIdentity>().netId);
    SendRPCInternal(networkWriter, 0, "Rpc_clear");
}

/// <summary>
/// Registers the command and RPC ids with their invokers; both ends must use the same ids.
/// </summary>
static EquipBody()
{
    kCmdCmd_clear = 382643424;
    RegisterCommandDelegate(typeof(EquipBody), kCmdCmd_clear, InvokeCmdCmd_clear);
    kRpcRpc_syncSlot = -79389520;
    NetworkBehaviour.RegisterRpcDelegate(typeof(EquipBody), kRpcRpc_syncSlot, InvokeRpcRpc_syncSlot);
    kRpcRpc_clear = 1164711990;
    NetworkBehaviour.RegisterRpcDelegate(typeof(EquipBody), kRpcRpc_clear, InvokeRpcRpc_clear);
    NetworkCRC.RegisterBehaviour("EquipBody", 0);
}
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool result = default(bool);
        bool flag = base.OnSerialize(writer, forceAll);
        return result || flag;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
    #endregion
}
