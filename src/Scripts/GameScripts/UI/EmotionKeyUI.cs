/*
 * On each game start rebuilds one slot per configured emotion, shows its sprite, and labels slot i
 * with the key at MyInput.emoKeyStart + i, relabelling whenever key bindings change.
 */
using UnityEngine;

public class EmotionKeyUI : MyPanel {
    public EmotionKeySlot slotPrefab;
    public UIGrid table;
    EmotionKeySlot[] slots;

    protected override void onGameStart() {
        base.onGameStart();
        clearContainer(table);
        var count = myApp.input.emoIndex.Length;
        slots = new EmotionKeySlot[count];
        for (int i = 0; i < count; i++) {
            slots[i] = Instantiate(slotPrefab);
            slots[i].setParent(table);
            slots[i].setEmo(data.emotionName[myApp.input.emoIndex[i]]);
        }
        // Grid repositioning waits 0.1 s after the new slots are parented.
        invoke(() => {
            table.repositionNow = true;
        }, 0.1f);
        myApp.input.onKeySetChange += onSetKey;
        onSetKey();
    }
    void onSetKey() {
        for(int i=0; i<slots.Length; i++) {
            var keyName = myApp.input.getKeyName(MyInput.emoKeyStart + i);
            slots[i].setKey(keyName);
        }
    }
}
