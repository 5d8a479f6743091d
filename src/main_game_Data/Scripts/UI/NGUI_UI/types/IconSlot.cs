/*
 * Displays one item or skill icon with up to three stacked sprites, a level label, a key label,
 * cooldown dimming and an optional lock. set and setImage take the icon name from the item's data,
 * or for skill-index items from the skill's group, and the spriteName setter pushes that name to
 * every assigned sprite. setCDTime drives sprite2's fill and a grey tint, and plays a scale and
 * alpha burst on sprite3 when a cooldown reaches zero. Slots with canDrag register in
 * ui.draggableSlots and report drag and press events to ui.
 */
using UnityEngine;
using UnityEngine.Events;

using UnityEngine.UI;

public class IconSlot : UIBase
{
    [HideInInspector]
    public int index;
    [HideInInspector]
    public StoreGood good;
    public UILabel text;
    public UILabel keyLabel;
    public UISprite sprite;
    public UISprite sprite2;
    public UISprite sprite3;
    public GameObject sprite3Obj;
    public UISprite lockIcon;
    [HideInInspector]
    public ItemInfo item;
    [HideInInspector]
    public string dragSpace;
    [HideInInspector]
    public int dragIndex;
    public BoxCollider box;
    public bool canDrag;
    [HideInInspector]
    public bool canDrop;
    private float alpha;
    private float alpha2;
    private int level;
    private float lastCDTimePercent;
    /// <summary>
    /// Captured in awake, before any tween runs, and used as the base scale of the ready burst.
    /// </summary>
    private Vector3 spriteScale;

    protected override void awake()
    {
        base.awake();
        // The collider starts off; set turns it on only when an item is assigned.
        if (box) box.enabled = false;
        if (sprite)
        {
            spriteScale = sprite.transform.localScale;
        }
        this.setCDTime(0f);
        this.clear();
        if (keyLabel) keyLabel.text = string.Empty;
    }

    protected override void start()
    {
        base.start();
        // The original alphas are recorded here so that setAlpha scales them instead of
        // overwriting them.
        if (this.sprite)
        {
            this.alpha = this.sprite.alpha;
        }
        if (this.sprite2)
        {
            this.alpha2 = this.sprite2.alpha;
        }
        if (this.canDrag)
        {
            ui.draggableSlots.Add(this);
        }
        if (sprite3Obj)
        {
            this.sprite3Obj.SetActive(false);
        }
    }

    public void setKey(string str)
    {
        if (keyLabel)
        {
            keyLabel.text = str;
        }
    }

    public void setDragSpace(string dragSpace, int dragIndex)
    {
        this.dragSpace = dragSpace;
        this.dragIndex = dragIndex;
    }

    public void setColliderEnable(bool b)
    {
        if (box)
        {
            box.enabled = b;
        }
    }

    public void set(ItemInfo item)
    {
        if (item != null)
        {
            this.item = item;
            if (this.box) this.box.enabled = true;
            this.setImage(item);
            this.setLevel(-1);
            // The level is shown one-based. A Level item with value 2 reads LV 3, a skill-index
            // item shows its skill's level + 1, and other types show no level.
            switch (item.data.valueType)
            {
                case ItemValueType.Level:
                    this.setLevel(item.value + 1);
                    break;
                case ItemValueType.SkillIndex:
                    SkillData skillData = data.getSkillData((ushort)item.value);
                    if (skillData != null)
                    {
                        this.setLevel(skillData.level + 1);
                    }
                    break;
            }
        }
        else
        {
            if (this.box) this.box.enabled = false;
            this.clear();
        }
    }

    public void refreshBoxEnable()
    {
        if (this.box)
        {
            // A slot keeps its collider on when it holds an item or is marked canDrop, so empty
            // drop targets still have one.
            this.box.enabled = (this.item != null || this.canDrop);
        }
    }

    public void clear()
    {
        this.item = null;
        this.clearImage();
        this.setCDTime(0f);
        this.setLevel(-1);
    }

    private void setLevel(int value)
    {
        this.level = value;
        if (this.text != null)
        {
            if (value < 0)
            {
                this.text.text = string.Empty;
            }
            else
            {
                this.text.text = "LV " + value;
            }
        }
    }

    public void setImage(ItemInfo item)
    {
        if (item != null)
        {
            if (item.valueType == ItemValueType.SkillIndex)
            {
                ushort skillI = (ushort)item.value;
                SkillData skillData = Database.instance.getSkillData(skillI);
                // A skill index with no SkillData yields a null name, which hides the sprites.
                this.spriteName = skillData != null ? skillData.group.iconName : null;
            }
            else
            {
                this.spriteName = item.data.iconName;
            }
        }
        else
        {
            this.clearImage();
        }
    }

    public string spriteName
    {
        get
        {
            if (this.sprite != null)
            {
                return this.sprite.spriteName;
            }
            return null;
        }
        set
        {
            string str = value;
            // A null or empty name hides all three sprites but leaves their previous sprite names
            // in place.
            if (string.IsNullOrEmpty(str))
            {
                if (sprite) this.sprite.enabled = false;
                if (sprite2) this.sprite2.enabled = false;
                if (sprite3) this.sprite3.enabled = false;
            }
            else
            {
                if (sprite)
                {
                    this.sprite.enabled = true;
                    this.sprite.spriteName = value;
                    this.sprite.MakePixelPerfect();
                }
                if (sprite2)
                {
                    this.sprite2.enabled = true;
                    this.sprite2.spriteName = value;
                    this.sprite2.MakePixelPerfect();
                }
                if (sprite3)
                {
                    this.sprite3.enabled = true;
                    this.sprite3.spriteName = value;
                    this.sprite3.MakePixelPerfect();
                }
            }
        }
    }

    /// <summary>
    /// This overload sets only sprite and sprite2; sprite3 is left untouched.
    /// </summary>
    public void setImage(Sprite sp)
    {
        if (sp)
        {
            if (sprite)
            {
                this.sprite.enabled = true;
                this.sprite.spriteName = sp.name;
                this.sprite.MakePixelPerfect();
            }
            if (sprite2)
            {
                this.sprite2.enabled = true;
                this.sprite2.spriteName = sp.name;
                this.sprite2.MakePixelPerfect();
            }
        }
        else
        {
            if (sprite) this.sprite.enabled = false;
            if (sprite2) this.sprite2.enabled = false;
        }
    }

    public void setAlpha(float a)
    {
        // The alpha is scaled relative to the values captured in start, so setAlpha(1) restores
        // them.
        if (sprite) this.sprite.alpha = a * this.alpha;
        if (sprite2) this.sprite2.alpha = a * this.alpha2;
    }

    public void clearImage()
    {
        if (this.sprite) this.sprite.enabled = false;
        if (this.sprite2) this.sprite2.enabled = false;
    }

    public void setCDTime(CDTimer cdTimer)
    {
        if (cdTimer == null)
        {
            this.setCDTime(0f);
        }
        else
        {
            // For example, time 3 with timeMax 10 gives 0.3, so sprite2 fills 0.7 and the icon
            // turns grey.
            this.setCDTime(cdTimer.time / ((float)cdTimer.timeMax));
        }
    }

    public void setCDTime(float percent)
    {
        if (this.sprite2 != null)
        {
            this.sprite2.fillAmount = 1f - percent;
        }
        Color color;
        if (percent > 0f)
        {
            // Any remaining cooldown tints both sprites 60% grey while keeping each sprite's own
            // alpha.
            color = new Color(0.6f, 0.6f, 0.6f);
        }
        else
        {
            color = Color.white;
        }
        if (this.sprite != null)
        {
            color.a = this.sprite.color.a;
            this.sprite.color = color;
        }
        if (this.sprite2 != null)
        {
            color.a = this.sprite2.color.a;
            this.sprite2.color = color;
        }
        // The burst plays only on the change from cooling to ready, which lastCDTimePercent
        // tracks; further calls with zero do nothing.
        if (this.lastCDTimePercent > 0f && percent == 0f)
        {
            if (sprite3Obj)
                sprite3Obj.SetActive(true);
            if (sprite3)
            {
                // sprite3 scales from its original size to double in 0.2 seconds while its alpha
                // goes from 1 to 0.5 in 0.18; onTweenEnd then hides sprite3Obj.
                TweenScale scaleTween = TweenScale.Begin(sprite3.gameObject, 0.2f, spriteScale);
                scaleTween.from = spriteScale;
                scaleTween.to = spriteScale * 2f;
                scaleTween.onFinished = onTweenEnd;
                scaleTween.method = UITweener.Method.EaseOut;
                TweenAlpha alphaTween = TweenAlpha.Begin(sprite3.gameObject, 0.18f, 0f);
                alphaTween.from = 1;
                alphaTween.to = 0.5f;
                alphaTween.method = UITweener.Method.EaseOut;
            }
        }
        this.lastCDTimePercent = percent;

    }

    void onTweenEnd(UITweener tween)
    {
        // This is reached only from the sprite3 scale tween, and it uses sprite3Obj without a null
        // check.
        sprite3Obj.SetActive(false);
    }

    /// <summary>
    /// NGUI calls OnDrag and OnPress by name. Dragging half-fades the icon and reports the slot's
    /// position and the delta to ui.onIconDrag.
    /// </summary>
    private void OnDrag(Vector2 delta)
    {
        if (this.canDrag && this.item != null)
        {
            this.setAlpha(0.5f);
            this.ui.onIconDrag(this, (Vector2)base.transform.position, delta);
        }
    }

    /// <summary>
    /// A press going either down or up restores full alpha and calls ui.dropDragIcon.
    /// </summary>
    private void OnPress(bool isPressed)
    {
        if (this.canDrag)
        {
            this.setAlpha(1f);
            this.ui.dropDragIcon();
        }
    }

    /// <summary>
    /// Copies only the icon name and the level, not the item, the cooldown or the lock.
    /// </summary>
    public void copyFrom(IconSlot other)
    {
        this.spriteName = other.spriteName;
        this.setLevel(other.level);
    }

    public void setLock(bool b)
    {
        if (this.lockIcon)
        {
            this.lockIcon.gameObject.SetActive(b);
        }
        if (this.sprite)
        {
            // The lock sets an absolute alpha of 0.25 or 1, which replaces any value from
            // setAlpha.
            this.sprite.alpha = b ? 0.25f : 1f;
        }
        if (this.sprite2)
        {
            this.sprite2.alpha = b ? 0.25f : 1f;
        }
    }
}
