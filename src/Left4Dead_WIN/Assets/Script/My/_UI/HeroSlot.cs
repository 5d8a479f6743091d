/*
 * One hero portrait button. set assigns the hero, with null meaning the random entry.
 * refreshSprite chooses the animation prefix from the equipped skin. Selection enables the
 * animation and keeps the highlight lit. lateUpdate syncs the lock icon, free icon and highlight
 * every frame from the public flags.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

public class HeroSlot : UIBase
{
    public BoxCollider box;
    public UISpriteAnimation anim;
    public UISprite sprite;
    public Action<HeroSlot> onClick;
    public GameObject btn;
    [HideInInspector]
    public HeroData heroData;
    private bool _isSelected;
    public UISprite lockImg;
    public UISprite highlight;
    public GameObject freeIcon;

    [HideInInspector]
    public bool isLocked;
    [HideInInspector]
    public bool isFree;

    protected override void start()
    {
        base.start();
        UIEventListener.Get(this.btn).onClick = this._onClick;
        this.lockImg.gameObject.SetActive(false);
    }

    public void set(HeroData data)
    {
        this.heroData = data;
        this.refreshSprite();

        // Re-applies the current selection state 0.1 s after new data arrives.
        this.invoke(this.setNativeSize, 0.1f);
    }

    public void setLock(bool b)
    {
        this.isLocked = b;
        if (this.isLocked)
        {
            // For the random slot this dark tint remains. For a hero slot, refreshSprite below
            // replaces it with gray or white.
            this.sprite.color = new Color(0.3f, 0.3f, 0.3f);
        }
        else
        {
            this.sprite.color = Color.white;
        }

        this.refreshSprite();
    }

    void refreshSprite()
    {
        string namePrefix = null;
        if (this.heroData == null)
        {
            namePrefix = "random_";
        }
        else
        {
            int skinIndex = myApp.playerAccount.heroSkinArr[this.heroData.index];
            namePrefix = this.heroData.getAnimPrefix(skinIndex);
            if (this.isLocked)
            {
                this.sprite.color = Color.gray;
            }
            else
            {
                this.sprite.color = Color.white;
            }
        }
        // The animation restarts only when the prefix changes, so repeated refreshes do not reset
        // a playing portrait.
        if (this.anim.namePrefix != namePrefix)
        {
            this.anim.namePrefix = namePrefix;
            this.anim.Reset();
        }
    }

    void _onClick(GameObject obj)
    {
        if (this.onClick != null)
        {
            this.onClick(this);
        }
    }

    void setNativeSize()
    {
        this.setSelected(this._isSelected);
    }

    /// <summary>
    /// The animation runs only while selected and unlocked. On deselect the highlight alpha goes to
    /// 0, at once with changeNow or over 0.1 s; while selected, lateUpdate keeps it white.
    /// </summary>
    public void setSelected(bool b, bool changeNow = false)
    {
        bool old = this._isSelected;
        this._isSelected = b;
        this.anim.enabled = this._isSelected && !this.isLocked;
        if (old != this._isSelected)
        {
            this.setButtonSelected(this.gameObject, b);
        }

        if (old && !this._isSelected)
        {
            if (changeNow)
            {
                this.highlight.color = new Color(1, 1, 1, 0);
            }
            else
            {
                //auto fade out
                TweenColor.Begin(this.highlight.gameObject, 0.1f, new Color(1, 1, 1, 0));
            }
        }
    }

    protected override void lateUpdate()
    {
        base.lateUpdate();
        this.lockImg.gameObject.SetActive(this.isLocked);
        this.freeIcon.SetActive(this.isFree);

        if (this._isSelected)
        {
            this.highlight.color = Color.white;
        }
    }

    public void setSelectable(bool b)
    {
        this.box.enabled = b;
    }
}
