/*
 * Fixed array of slots holding one item each. Every write goes through setSlot. When doSync is on,
 * the write is sent as a ClientRpc and slots change only when that call runs; otherwise the slot
 * changes locally. Both paths end by invoking onRefresh. Lookups by kind return the first matching
 * slot, and resizing keeps existing slots by position.
 */
using System;
using UnityEngine.Networking;

/// <summary>
/// 物品儲存器模組(玩家背包、倉庫箱),一格放一個物品
/// </summary>
public class Storage : SubModule {
    public bool doSync = true;//false:不同步到client(倉庫箱)
    public Action onRefresh;
    StorageSlot[] _slots = new StorageSlot[0];

    public int capacity {
        get { return _slots.Length; }
        set {
            StorageSlot[] arr = new StorageSlot[value];
            for (int i = 0; i < value; i++) {
                // Growing keeps the existing slots and adds new ones indexed by position.
                // Shrinking drops the trailing slots and their items, e.g. going from 5 to 3 keeps
                // slots 0-2.
                arr[i] = i < _slots.Length ? _slots[i] : new StorageSlot((byte)i);
            }
            _slots = arr;
            refresh();
        }
    }

    public StorageSlot[] slots {
        get { return _slots; }
    }

    protected override void awake() {
        base.awake();
        // One slot for each entry in MyInput.bagBtnName.
        capacity = MyInput.bagBtnName.Length;
    }

    public StorageSlot[] getList() {
        return _slots;
    }

    public StorageSlot getSlot(int index) {
        return _slots[index];
    }

    public StorageSlot getSlot(string kindID) {
        foreach (StorageSlot slot in _slots) {
            if (slot.item != null && slot.item.kindID == kindID) {
                return slot;
            }
        }
        return null;
    }

    public bool hasItem(string kindID) {
        return getSlot(kindID) != null;
    }

    public bool hasEmptySlot() {
        foreach (StorageSlot slot in _slots) {
            if (slot.item == null) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 放入物品
    /// </summary>
    /// <returns>true:放不下</returns>
    public bool add(ItemInfo item) {
        // Takes the empty slot with the lowest index.
        foreach (StorageSlot slot in _slots) {
            if (slot.item == null) {
                setSlot(slot.index, item);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 減少物品
    /// </summary>
    public void get(string kindID) {
        // Clears only the first slot holding that kind, and does nothing if no slot holds it.
        StorageSlot slot = getSlot(kindID);
        if (slot != null) {
            setSlot(slot.index, null);
        }
    }

    /// <summary>
    /// 拿出某格的物品(裝備時)
    /// </summary>
    public void getFromSlot(int index) {
        setSlot(index, null);
    }

    public void switchSlot(int source, int target) {
        if (source == target) {
            return;
        }
        // The target's item is saved first because setSlot on the target overwrites it. With
        // doSync on, the swap arrives as two RPCs.
        ItemInfo item = _slots[target].item;
        setSlot(target, _slots[source].item);
        setSlot(source, item);
    }

    public void clear() {
        for (int i = 0; i < _slots.Length; i++) {
            setSlot(i, null);
        }
    }

    void setSlot(int index, ItemInfo item) {
        if (doSync) {
            // Nothing changes locally on this path. A null item is sent as ItemInfo.NULL and
            // turned back into null in Rpc_syncSlot.
            Rpc_syncSlot((byte)index, item ?? ItemInfo.NULL);
        } else {
            _slots[index].item = item;
            refresh();
        }
    }

    [ClientRpc]
    void Rpc_syncSlot(byte index, ItemInfo item) {
        _slots[index].item = item.isNull ? null : item;
        refresh();
    }

    void refresh() {
        if (onRefresh != null) {
            onRefresh();
        }
    }
}
