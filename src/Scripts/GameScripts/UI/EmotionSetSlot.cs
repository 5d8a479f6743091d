/*
 * Key binding slot showing a key name and an emotion sprite, with a highlight set after each
 * update.
 */
using UnityEngine;

public class EmotionSetSlot : UIBase {
    public UILabel keySetLabel;
    public UISprite emoSprite;
    public UISprite highlight;
    [HideInInspector]
    public bool isSelected = false;
    [HideInInspector]
    public bool isHovered = false;

    protected override void start() {
        base.start();
        getEvent(this).onHover = onHover;
    }

    protected override void lateUpdate() {
        base.lateUpdate();
        // Selection wins over hover: selected shows a solid highlight, hovered a half transparent
        // one, and otherwise it is fully clear.
        if (isSelected) {
            highlight.color = Color.white;
        } else if (isHovered) {
            highlight.color = new Color(1, 1, 1, 0.5f);
        } else {
            highlight.color = new Color(0,0,0,0);
        }
    }

    public void setKey(string keyName) {
        keySetLabel.text = keyName;
    }
    public void setEmoIndex(int index) {
        if (data == null) {
            Debug.LogError("data is null");
        }
        // index selects from data.emotionName, so it must lie within that array.
        emoSprite.spriteName = data.emotionName[index];
    }

    void onHover(GameObject obj, bool isOver) {
        isHovered = isOver;
    }
}
