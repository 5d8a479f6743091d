/*
 * Emotion assignment screen: the player clicks a bound slot to select it, then clicks an emotion
 * in the picker grid to bind it to that slot through myApp.input. The picker is built once in
 * start with one entry per emotion name, onShow refreshes each entry's lock, and key labels
 * refresh when bindings change.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmotionSetUI : MyPanel {
    public EmotionSetSlot[] setSlotArr;
    public EmotionTableSlot emoTableSlotPrefab;
    public UIGrid pickGrid;
    public EmotionTableSlot[] emoTableSlotArr;

    /// <summary>
    /// -1 means no bound slot is selected, so picker clicks do nothing until one is.
    /// </summary>
    [HideInInspector]
    public int currSlotIndex = -1;

    protected override void start()
    {
        base.start();
        for (int i = 0; i < setSlotArr.Length;i++)
        {
            getEvent(setSlotArr[i]).onClick = onSetSlotClick;
        }
        // Slot sprites are filled one second after start, key labels after 0.1 s.
        invoke(delegate {
            for (int i = 0; i < setSlotArr.Length; i++) {
                setSlotArr[i].setEmoIndex(myApp.input.emoIndex[i]);
            }
        }, 1f);
        invoke(onSetKeyDone, 0.1f);

        clearContainer(pickGrid);
        emoTableSlotArr = new EmotionTableSlot[data.emotionName.Length];
        for (int i = 0; i < emoTableSlotArr.Length; i++)
        {
            EmotionTableSlot emoTableSlot = Instantiate(emoTableSlotPrefab);
            emoTableSlot.setParent(pickGrid);
            emoTableSlot.setEmotion(i);
            getEvent(emoTableSlot).onClick = onTableSlotClick;
            emoTableSlotArr[i] = emoTableSlot;
        }
        pickGrid.repositionNow = true;
        myApp.input.onKeySetChange += onSetKeyDone;
    }

    void onSetKeyDone() {
        for (int i = 0; i < setSlotArr.Length; i++) {
            setSlotArr[i].setKey(myApp.input.getKeyName(MyInput.emoKeyStart + i));
        }
    }

    void onSetSlotClick(GameObject obj) {
        var index = -1;
        for (int i = 0; i < setSlotArr.Length; i++) {
            if (setSlotArr[i].gameObject == obj) {
                index = i;
                break;
            }
        }

        // Clearing the previous selection first keeps a single slot marked.
        if (currSlotIndex >= 0) {
            setSlotArr[currSlotIndex].isSelected = false;
            setButtonSelected(setSlotArr[currSlotIndex].gameObject, false);
        }
        setSlotArr[index].isSelected = true;
        setButtonSelected(setSlotArr[index].gameObject, true);
        currSlotIndex = index;
    }

    void onTableSlotClick(GameObject obj) {
        var index = -1;
        for (int i = 0; i < emoTableSlotArr.Length; i++) {
            if (obj == emoTableSlotArr[i].gameObject) {
                index = i;
                break;
            }
        }

        // Locked entries are ignored; otherwise both the input binding and the slot sprite get the
        // picked emotion index.
        if(currSlotIndex >= 0 && !emoTableSlotArr[index].isLock)
        {
            myApp.input.setEmoIndex(currSlotIndex, index);
            setSlotArr[currSlotIndex].setEmoIndex(index);
        }
    }

    protected override void onShow() {
        base.onShow();
        for (int i = 0; i < emoTableSlotArr.Length; i++) {
            emoTableSlotArr[i].refreshLock(i);
        }
    }
}
