/*
 * Bag bar that builds one IconSlot per storage slot and rebuilds whenever capacity changes,
 * checking every frame. On game start it ties itself to the player's storage and input bindings,
 * then mirrors slot contents on each storage refresh. A click uses an item through a request, or
 * wears equipment and takes it out of the slot.
 */
using UnityEngine;
/// <summary>
/// 背包UI，顯示並使用背包欄位中的物品
/// </summary>
public class BagUI : MyPanel {
    public IconSlot slotPrefab;
    [HideInInspector]
    public IconSlot[] slotArr;
    [HideInInspector]
    public int slotCount;
    public Transform bg;
    public UITable table;
    Storage storage;

    protected override void start() {
        base.start();
        clearContainer(table);
    }

    public void refreshSlotCount() {
        // A rebuild happens only when capacity differs from the current slot count, so the
        // per-frame call is cheap otherwise.
        if(slotCount != myGame.player.storage.capacity) {
            slotCount = myGame.player.storage.capacity;
            clearContainer(table);
            slotArr = new IconSlot[slotCount];
            for(int i = 0; i < slotCount; i++) {
                IconSlot s = Instantiate(slotPrefab);
                slotArr[i] = s;
                s.index = i;
                s.setParent(table);
                getEvent(s).onClick = onSlotClick;
            }
            // Each new slot gets the "bag" drag space together with its index.
            setDragSpace("bag");
            // The width grows 45 per slot plus 36; 4 slots give (12 + 60) × 3 = 216 by 72, and the
            // table then moves to x = -213.
            Vector2 bgSize = new Vector2((12 + 15 * slotCount) * 3, 72);
            bg.localScale = bgSize;
            Vector3 tablePos = table.transform.localPosition;
            tablePos.x = -bgSize.x + 3;
            table.transform.localPosition = tablePos;
            table.repositionNow = true;

            for(int i = 0; i < slotCount; i++) {
                NGUITools.MakePixelPerfect(slotArr[i].transform);
            }
        }
    }

    protected override void onGameEnd() {
        base.onGameEnd();
        for(int i = 0; i < slotArr.Length; i++) {
            IconSlot s = slotArr[i];
            s.clear();
        }
    }

    public void setDragSpace(string dragSpace) {
        for(int i = 0; i < slotArr.Length; i++) {
            slotArr[i].setDragSpace(dragSpace, i);
        }
    }

    void setSlot(int index, ItemInfo item) {
        IconSlot slot = slotArr[index];
        slot.set(item);
    }

    public void setCDTime(int index, float percent) {
        IconSlot s = slotArr[index];
        s.setCDTime(percent);
    }

    /// <summary>
    /// Subscribes to storage refreshes and key-binding changes before building slots and labelling
    /// their keys.
    /// </summary>
    protected override void onGameStart() {
        base.onGameStart();
        storage = myGame.player.storage;
        storage.onRefresh += onRefresh;
        refreshSlotCount();

        myApp.input.onKeySetChange += refreshKeyName;
        refreshKeyName();
    }

    protected override void update() {
        base.update();
        if(myGame && myGame.player) {
            refreshSlotCount();
        }
    }

    void refreshKeyName() {
        for(int i = 0; i < slotArr.Length; i++) {
            // Key ids are consecutive from MyInput.bagKeyStart, so slot 2 shows the key bound to
            // bagKeyStart + 2.
            string s = myApp.input.getKeyName(MyInput.bagKeyStart + i);
            slotArr[i].setKey(s);
        }
    }

    void onSlotClick(GameObject obj) {
        IconSlot s = obj.GetComponent<IconSlot>();
        clickSlot(s.index);
    }


    /// <summary>
    /// Does nothing without a game, for a dead player, for an index beyond capacity or for an empty
    /// slot.
    /// </summary>
    public void clickSlot(int index) {
        if(!myGame)
            return;
        if(myGame.player.isDead)
            return;
        if(index >= storage.capacity)
            return;
        StorageSlot slot = storage.getSlot(index);
        if(slot.item != null) {
            UsageData d = slot.item.data;
            if(d is ItemData) {
                UseItemRequest request = new UseItemRequest();
                request.item = slot.item;
                // The slot index is sent as a byte, so indices must stay below 256.
                request.slotIndex = (byte)index;
                myGame.player.useItem(request);
            } else if(d is EquipData) {
                myGame.player.wear(slot.item);
                // After wearing, the item is taken out of its bag slot.
                storage.getFromSlot(index);
            }

        }
    }

    /// <summary>
    /// Walks the storage's capacity and copies each slot's item into the matching icon.
    /// </summary>
    void onRefresh() {
        for(int i = 0; i < storage.capacity; i++) {
            StorageSlot slot = storage.slots[i];
            setSlot(i, slot.item);
        }
    }
}
