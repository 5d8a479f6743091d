/*
 * Builds a grid of HeroSlots from the hero data table and reports clicks through onHeroSelect.
 * With showRandomSlot on, slot 0 is a random entry with null data and each hero moves up one slot.
 * isReady and canPickLocked decide the mask, which slots can be clicked and whether locked heroes
 * can be picked. These flags take effect on the next refreshHeroSlots, so callers set them first.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class HeroPickUI : MyPanel
{
    public HeroSlot heroSlotPrefab;

    public UIGrid heroSlotContainer;

    HeroData[] heroArr;

    HeroSlot[] slotArr;

    HeroSlot selectedSlot;

    [HideInInspector]
    public bool showRandomSlot;

    [HideInInspector]
    public bool canPickLocked;

    public Action<HeroData> onHeroSelect;

    public GameObject mask;
    bool isReady;
    protected override void start()
    {
        base.start();
        this.clearContainer(this.heroSlotContainer);
        this.heroArr = data.heroDataContainer.dataArr;
        this.refreshHeroSlots();
        
        this.mask.SetActive(false);
    }

    void onSlotClick(HeroSlot slot)
    {
        if (this.selectedSlot != null)
        {
            this.selectedSlot.setSelected(false);
        }
        this.selectedSlot = slot;
        this.selectedSlot.setSelected(true);

        if (this.onHeroSelect != null)
        {
            this.onHeroSelect(slot.heroData);
        }
    }

    public void setReady(bool b)
    {
        this.isReady = b;
        // While ready, the mask blocks the grid unless locked heroes may be picked.
        this.mask.SetActive(this.isReady && !this.canPickLocked);
        this.refreshHeroSlots();
    }
    /// <summary>
    /// The index is a slot index, so with the random slot on, hero i is at i+1. An out-of-range
    /// index clears the selection without raising onHeroSelect. `now` skips the highlight fade.
    /// </summary>
    public void setSelectedSlot(int index, bool now = false)
    {
        if (this.selectedSlot != null)
        {
            this.selectedSlot.setSelected(false,now);
        }

        if (index >= 0 && index < slotArr.Length)
        {
            this.selectedSlot = this.slotArr[index];
            this.selectedSlot.setSelected(true, now);

            if (this.onHeroSelect != null)
            {
                this.onHeroSelect(this.selectedSlot.heroData);
            }
        }
    }

    protected override void onShow()
    {
        base.onShow();
    }

    public void refreshHeroSlots()
    {
        if (this.heroArr != null)
        {
            if (this.showRandomSlot)
            {
                this.heroSlotContainer.maxPerLine = 7;
                // One extra slot is reserved for the random entry at index 0.
                this.resizeList(ref this.slotArr, this.heroArr.Length+1, this.heroSlotPrefab, this.heroSlotContainer);
                for (int i = 0; i < this.slotArr.Length; i++)
                {
                    HeroSlot t = this.slotArr[i];
                    if (i == 0)
                    {
                        t.set(null);
                    }
                    else
                    {
                        t.set(this.heroArr[i-1]);
                    }
                    t.onClick = this.onSlotClick;
                }
            }
            else
            {
                this.heroSlotContainer.maxPerLine = 6;
                this.resizeList(ref this.slotArr, this.heroArr.Length, this.heroSlotPrefab, this.heroSlotContainer);
                for (int i = 0; i < this.slotArr.Length; i++)
                {
                    HeroSlot t = this.slotArr[i];
                    t.set(this.heroArr[i]);
                    t.onClick = this.onSlotClick;
                }
            }
        }

        this.heroSlotContainer.repositionNow = true;

        // Second pass on every slot. Slots are clickable by default, and the random slot is
        // disabled while ready and is never marked free. Heroes that cannot be used are greyed and
        // clickable only if canPickLocked allows it. While ready, every hero slot follows
        // canPickLocked.
        for (int i = 0; i < this.slotArr.Length; i++)
        {
            HeroSlot t = this.slotArr[i];
            //enable click
            t.setSelectable(true);

            #region random hero
            if (this.showRandomSlot)
            {
                if (i == 0)
                {
                    //random hero
                    if (this.isReady)
                    {
                        //if is ready, cant click it
                        t.setSelectable(false);
                    }
                    t.isFree = false;

                    continue;
                }
            }
            #endregion

            HeroData hdata = t.heroData;
            int heroIndex = hdata.index;

            //to control view to lock a char
            bool isLockedForever = !myApp.purchaseModule.canUseHero(heroIndex);

            //free hero remote control
            bool isFree = myApp.versionCheck.isFreeHero[heroIndex];

            if (isLockedForever)
            {
                t.setLock(true);
                t.setSelectable(this.canPickLocked);
            }
            else
            {
                t.setLock(false);
            }

            if (this.isReady)
            {
                t.setSelectable(this.canPickLocked);
            }
            t.isFree = isFree;
        }
    }
}
