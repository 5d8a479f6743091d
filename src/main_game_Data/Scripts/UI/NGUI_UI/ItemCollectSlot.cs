/*
 * One icon cell in the collection grid. setImage shows a sprite and marks the slot filled,
 * setEmpty hides everything, and setLock shows the lock icon and greys the sprite. Hover events
 * reach onHover only while the slot is filled.
 */
using UnityEngine;
using System;

using UnityEngine.UI;

public class ItemCollectSlot : UIBase
{
    public UISprite sprite;
    public UISprite lockIcon;
    public StoreGood good;
    public Action<ItemCollectSlot, bool> onHover;
    private bool isEmpty;

    protected override void start()
    {
        base.start();
        getEvent(this).onHover = _onHover;
    }

    public void setLock(bool b)
    {
        this.lockIcon.gameObject.SetActive(b);
        // Locked slots are tinted to 30% grey at full opacity.
        this.sprite.color = b ? new Color(0.3f, 0.3f, 0.3f, 1) : Color.white;
    }

    public void setImage(string imgName)
    {
        this.sprite.gameObject.SetActive(true);
        this.isEmpty = false;
        this.sprite.spriteName = imgName;
        this.sprite.MakePixelPerfect();
    }

    private void _onHover(GameObject go, bool isOver)
    {
        if (!this.isEmpty && this.onHover != null)
        {
            this.onHover(this, isOver);
        }
    }

    public void setEmpty()
    {
        this.lockIcon.gameObject.SetActive(false);
        this.sprite.gameObject.SetActive(false);
        this.isEmpty = true;
    }
}
