/*
 * Shows which players hold the hero fragments. setFragmentCount fills the grid with empty
 * FragmentSlots. Each update then mirrors the local player's heroFragList: slot i is shown with
 * owner fragList[i] while i is below the list length and is hidden otherwise, and fragSpriteArr is
 * tinted the same way. Hovering shows a tip chosen by the fragment count. onGameEnd drops the
 * slots, and update does nothing until setFragmentCount runs again.
 */
using UnityEngine;
using System.Collections.Generic;

public class FragmentSlot : UIBase
{
    public Color selfBGColor;
    public Color otherBGColor;
    public Color selfFGColor;
    public Color otherFGColor;

    public UISprite bg;
    public UISprite image;
    public UILabel label;
    public UISprite rect;
    public Color normalColor;
    public Color emptyColor;

    /// <summary>
    /// Starts at short.MinValue, so the first setOwner call, even with -1, always repaints. After
    /// that, repeated per-frame calls with the same owner do nothing.
    /// </summary>
    short lastOwner = short.MinValue;

    public void setState(bool b)
    {
        if (this.image == null)
            return;

        if (b)
        {
            this.image.color = this.normalColor;
        }
        else
        {
            this.image.color = this.emptyColor;
        }
    }

    public void setOwner(short owner)
    {
        if (this.lastOwner != owner)
        {
            // A non-negative owner indexes myGame.playerInfos, and the slot uses self or other
            // colours. A negative owner clears the name and uses the empty colour.
            if (owner >= 0)
            {
                PlayerInfo pinfo = this.myGame.playerInfos[owner];

                if (pinfo.ent.isSelf)
                {
                    this.bg.color = this.selfBGColor;
                    this.rect.color = this.selfFGColor;
                    this.label.color = this.selfFGColor;
                }
                else
                {
                    this.bg.color = this.otherBGColor;
                    this.rect.color = this.otherFGColor;
                    this.label.color = this.otherFGColor;
                }
                this.label.text = pinfo.userName;
                this.setState(true);
            }
            else
            {
                this.label.text = string.Empty;
                this.setState(false);
            }
            this.lastOwner = owner;
        }
    }
}


public class FragmentTipUI : MyPanel
{
    public UIGrid grid;

    public FragmentSlot fragmentSlotPrefab;

    FragmentSlot[] fragmentSlots;
    
    public UISprite[] fragSpriteArr;

    public Color activeColor;
    public Color inactiveColor;

    protected override void start()
    {
        base.start();
        this.getEvent(this).onHover = this.onHover;
    }

    void onHover(GameObject obj, bool isOver)
    {
        if (isOver)
        {
            if (!myGame || this.myGame.player == null)
                return;

            TipUI tipUI = ui.getUI<TipUI>();
            int n = this.myGame.player.heroFragList.Count;
            tipUI.targetObj = obj;
            tipUI.transform.position = obj.transform.position;
            Vector3 loc = tipUI.transform.localPosition;
            // Places the tip 4 units right and 22 units up from the hovered object.
            loc.x += 4;
            loc.y += 22;
            tipUI.transform.localPosition = loc;
            // The key includes the current count, so 3 fragments look up "fragment_tip_3".
            tipUI.showAndSetText(getStr("fragment_tip_"+n));
            
        }
        else
        {
            TipUI tipUI = ui.getUI<TipUI>();
            tipUI.hide();
        }
    }

    public void setFragmentCount(int fragmentMax)
    {
        this.clearContainer(this.grid);

        this.fragmentSlots = new FragmentSlot[fragmentMax];
        for (int i = 0; i < fragmentMax; i++)
        {
            FragmentSlot t = UnityEngine.Object.Instantiate(this.fragmentSlotPrefab);
            t.setParent(this.grid);
            // -1 marks the slot as having no owner until update assigns one.
            t.setOwner(-1);
            this.fragmentSlots[i] = t;
        }
        this.grid.repositionNow = true;
    }

    protected override void onGameEnd()
    {
        base.onGameEnd();
        this.clearContainer(this.grid);
        this.fragmentSlots = null;
    }

    protected override void update()
    {
        base.update();
        if (this.myGame && this.myGame.player && this.fragmentSlots != null)
        {
            List<short> fragList = this.myGame.player.heroFragList;
            for (int i = 0; i < this.fragmentSlots.Length; i++)
            {
                if (i < fragList.Count)
                {
                    this.fragmentSlots[i].gameObject.SetActive(true);
                    this.fragmentSlots[i].setOwner(fragList[i]);
                }
                else
                {
                    this.fragmentSlots[i].gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < this.fragSpriteArr.Length; i++)
            {
                if (i < fragList.Count)
                {
                    this.fragSpriteArr[i].color = this.activeColor;
                }
                else
                {
                    this.fragSpriteArr[i].color = this.inactiveColor;
                }
            }
        }
    }
}
