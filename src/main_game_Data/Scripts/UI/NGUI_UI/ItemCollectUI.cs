/*
 * Builds the collection view for one category at a time from the default StoreGoodData. Type 0
 * uses the equipment goods and type 1 the scroll goods, and each SortGood becomes a group of
 * ItemCollectSlot cells. The groups are spread across a fixed 780-unit width, and slots above the
 * player's level are locked. Hovering a slot moves the shared TipUI beside it. After a build, the
 * scroll pane collider is fitted to the grid's bounds.
 */
using UnityEngine;
using System.Collections.Generic;



using UnityEngine.UI;

public class ItemCollectUI :MyPanel
{
    public ItemCollectSlot slotPrefab;
    public UIGrid grid;
    public UISprite slotBGPrefab;
    public Transform bgContainer;
    private ItemCollectSlot[] slotArr;
    private TipUI tipUI;
    /// <summary>
    /// Holds the requested category before start and the built category afterwards; -1 means
    /// nothing is built.
    /// </summary>
    public int currType = -1;
    public UIScrollBar scrollBar;
    public BoxCollider scrollPaneBox;
    protected override void start()
    {
        base.start();
        clearContainer(this.grid);
        clearContainer(this.bgContainer);
        // currType is reset here so that the same-type check in refreshGrid does not skip the
        // first build of the inspector-set type.
        int startType = this.currType;
        this.currType = -1;
        this.refreshGrid(startType);
        this.tipUI = this.ui.getUI<TipUI>();
    }

    protected override void onShow()
    {
        base.onShow();
        // Once a grid has been built for currType, this call returns immediately.
        refreshGrid(this.currType);
    }

    public void refreshGrid(int type)
    {
        // A type of -1, or the type that is already built, returns early without touching the
        // grid.
        if (type == -1)
        {
            return;
        }
        if (this.currType == type)
        {
            return;
        }
        this.currType = type;

        StoreGoodData goodData = this.data.storeGoodContainer.getDefaultGoodData();

        // The scroll position resets to the start whenever a new category is built.
        scrollBar.scrollValue = 0f;

        // Any other type still records currType and resets the scroll, but the previous cells stay
        // in place.
        if (type == 0)
        {
            SortGood[] goodArr = goodData.sortEquipList;
            GameObject[] itemArr = new GameObject[goodArr.Length];
            float[] itemW = new float[goodArr.Length];
            this.clearContainer(grid);

            float allW = 0f;
            for (int i = 0; i < goodArr.Length; i++)
            {
                GameObject item = new GameObject();
                itemArr[i] = item;
                item.transform.SetParent(this.grid.transform);
                item.transform.localScale = Vector3.one;
                List<StoreGood> list = goodArr[i].list;
                float c = 0;
                float r = 0;
                for (int j = 0; j < list.Count; j++)
                {

                    ItemCollectSlot slot = Instantiate(this.slotPrefab);
                    slot.setParent(item);
                    StoreGood good = list[j];
                    var equipData = data.getEntityData<EquipData>(good.id);
                    slot.setImage(equipData.iconName);
                    slot.good = good;
                    if (this.myApp.playerAccount.playerLevel < good.unlockLevel)
                    {
                        slot.setLock(true);
                    }
                    else
                    {
                        slot.setLock(false);
                    }
                    slot.onHover = this.onSlotHover;
                    // Slots fill columns of six from top to bottom, using integer division; for
                    // example j = 8 gives column 1, row 2, at (72, -160).
                    c = Mathf.FloorToInt((float)(j / 6));
                    r = (j % 6);
                    slot.transform.localPosition = new Vector3(c * 72f, r * -80, 0);
                }
                // c holds the last slot's column, so a group of 8 spans columns 0 and 1 and is 60
                // + 72 = 132 wide; an empty group is 60 wide.
                itemW[i] = 60f + c * 72f;
                allW += itemW[i];
            }
            // The leftover width is split into equal gaps. Groups of 132, 60 and 204 leave 780 -
            // 396 = 384, giving two gaps of 192. A negative result makes the groups overlap.
            float padding = (780f - allW) / ((float)goodArr.Length - 1);
            float lastX = 0f;
            for (int i = 0; i < goodArr.Length; i++)
            {
                itemArr[i].transform.localPosition = new Vector3(lastX, 0, 0);
                lastX += itemW[i] + padding;
            }
        }
        else if (type == 1)
        {
            SortGood[] goodArr = goodData.sortScrollList;
            GameObject[] itemArr = new GameObject[goodArr.Length];
            float[] itemW = new float[goodArr.Length];
            this.clearContainer(this.grid);
            
            float allW = 0;
            for (int i = 0; i < goodArr.Length; i++)
            {
                GameObject item = new GameObject();
                itemArr[i] = item;
                item.transform.SetParent(this.grid.transform);
                item.transform.localScale = Vector3.one;
                List<StoreGood> list = goodArr[i].list;
                float c = 0f;
                float r = 0f;
                for (int j = 0; j < list.Count; j++)
                {

                    ItemCollectSlot slot = Instantiate(slotPrefab);
                    slot.setParent(item);
                    StoreGood good = list[j];
                    var skillData = data.getSkillData(good.id, 0);
                    if (skillData == null)
                    {
                        Debug.Log(good.id);
                    }
                    slot.setImage(skillData.imageName);
                    slot.good = good;
                    if (myApp.playerAccount.playerLevel < good.unlockLevel)
                    {
                        slot.setLock(true);
                    }
                    else
                    {
                        slot.setLock(false);
                    }
                    slot.onHover = this.onSlotHover;
                    c = Mathf.FloorToInt((float)(j / 6));
                    r = (j % 6);
                    // Scroll icons use an 80-unit column step instead of 72, and the group widths
                    // follow that step.
                    slot.transform.localPosition = new Vector3(c * 80f, r * -80, 0);
                }
                itemW[i] = 60f + c * 80f;
                allW += itemW[i];
            }
            float padding = (780f - allW) / ((float)goodArr.Length - 1);
            float lastX = 0f;
            for (int i = 0; i < goodArr.Length; i++)
            {
                itemArr[i].transform.localPosition = new Vector3(lastX, 0, 0);
                lastX += itemW[i] + padding;
            }
        }
        // Through invoke with 0.2, the widget bounds under the grid's parent are measured and
        // copied into the size and center of scrollPaneBox.
        this.invoke(() =>
        {
            Bounds bb = NGUIMath.CalculateRelativeWidgetBounds(grid.transform.parent);
            this.scrollPaneBox.size = bb.size;
            this.scrollPaneBox.center = bb.center;
        }, 0.2f, 0);

    }

    private void onSlotHover(ItemCollectSlot slot, bool isOver)
    {
        if (isOver)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(slot.transform);
            Vector3 pos = new Vector3();
            // The tip is placed at the slot, then shifted left by half the slot's bounds width and
            // up by half its height; 60x80 bounds give (-30, 40).
            pos.x = -Mathf.RoundToInt(b.size.x / 2f);
            pos.y = Mathf.RoundToInt(b.size.y / 2f);
            tipUI.transform.position = slot.transform.position;
            Vector3 p = tipUI.transform.localPosition;
            p += pos;
            tipUI.transform.localPosition = p;
            string str;
            // Locked goods show their unlock level formatted into ui_collect_unlockLevel; unlocked
            // goods use the good's id as the string key.
            if (myApp.playerAccount.playerLevel < slot.good.unlockLevel)
            {
                str = string.Format(this.getStr("ui_collect_unlockLevel"), slot.good.unlockLevel);
            }
            else
            {
                str = this.getStr(slot.good.id);
            }
            tipUI.showAndSetText(str);
        }
        else
        {
            tipUI.hide();
        }
    }
}
