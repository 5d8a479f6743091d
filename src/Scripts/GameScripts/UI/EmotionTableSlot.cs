/*
 * Picker entry for one emotion; when locked it shows a lock icon in place of the sprite and turns
 * its collider off so it cannot be clicked.
 */
using UnityEngine;

public class EmotionTableSlot : UIBase {
    public UISprite sprite;
    public UISprite lockIcon;
    public bool isLock = false;
    public BoxCollider box;

    public void setEmotion(int index) {
        if (data == null) {
            return;
        }
        sprite.spriteName = data.emotionName[index];
        refreshLock(index);
    }

    public void setLock(bool b)
    {
        lockIcon.gameObject.SetActive(b);
        sprite.gameObject.SetActive(!b);
        isLock = b;
        box.enabled = !b;
    }
    public void refreshLock(int index) {
        // Locked while the player level is below the emotion's level entry.
        if (myApp.playerAccount.playerLevel < data.emotionLevel[index]) {
            setLock(true);
        } else {
            setLock(false);
        }
        var compare = data.emotionLevel[index];

        // A negative level instead names a hero as -level - 1, so -3 means hero 2, and the entry
        // unlocks only when that hero's experience reaches heroExpMax.
        if (compare < 0) {
            compare = -data.emotionLevel[index] - 1;
            setLock(true);
            for (int j = 0; j < myApp.playerAccount.heroExpList.Length; j++) {
                if (myApp.playerAccount.heroExpList[compare] >= data.heroExpMax) {
                    setLock(false);
                }
            }
        }
    }


}
