/*
 * Keeps one selected tab among tabs: the selected tab gets selectImage and selectDepth, and the
 * others get the normal values. A click selects a tab and reports its index through onPageChange;
 * setPage selects without reporting.
 */
using UnityEngine;
using System;

public class PageTabGroup : UIBase
{
    public PageTab[] tabs;
    [HideInInspector]
    public PageTab currTab;

    public Action<int> onPageChange;

    private UIGrid grid;

    public int normalDepth;
    public int selectDepth;

    protected override void start()
    {
        base.start();
        for (int i = 0; i < tabs.Length; i++)
        {
            // The index is the tab's position in the array, which both setPage and onPageChange
            // rely on.
            tabs[i].index = i;
            tabs[i].isSelected = false;
            tabs[i].bg.depth = normalDepth;
            getEvent(tabs[i]).onClick = onTabClick;
        }

    }

    public void setPage(int page)
    {
        if (currTab != null)
        {
            // Selecting the current page again does nothing.
            if (page == currTab.index)
                return;
            currTab.isSelected = false;
            currTab.bg.depth = normalDepth;
        }
        currTab = tabs[page];
        currTab.isSelected = true;
        currTab.bg.depth = selectDepth;
    }

    /// <summary>
    /// Unlike setPage, clicking the tab that is already selected still calls onPageChange.
    /// </summary>
    void onTabClick(GameObject obj)
    {
        if (currTab != null)
        {
            currTab.isSelected = false;
            currTab.bg.depth = normalDepth;
        }

        PageTab tab = obj.GetComponent<PageTab>();
        currTab = tab;
        currTab.isSelected = true;
        currTab.bg.depth = selectDepth;

        if (onPageChange != null)
            onPageChange(tab.index);
    }

    public void refresh()
    {
        // The UIGrid lookup is cached after the first call; without a grid, refresh does nothing.
        if (grid == null)
        {
          grid = GetComponent<UIGrid>();  
        }
        if (grid)
        {
            grid.repositionNow = true;        
        }
    }

    public void setTabActive(int index, bool b)
    {
        tabs[index].gameObject.SetActive(b);
    }

}
