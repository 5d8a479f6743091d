/*
 * Slot showing one emotion sprite and the name of the key bound to it.
 */
using UnityEngine;

public class EmotionKeySlot : UIBase {
    public UISprite emoSprite;
    public UILabel keyLabel;

    public void setKey(string key) {
        keyLabel.text = key;
    }
    public void setEmo(string name) {
        emoSprite.spriteName = name;
    }
}
