/*
 * Parses a tab-separated store table into one StoreGoodData per store, keyed by store name, and
 * numbers the goods of all stores in one shared list so a single ushort index can name any of
 * them. Rows between beginStore and endStore go into the scroll, equip, food or item section
 * chosen by the latest section row. endStore turns the sections into arrays, registers the store
 * and appends its goods to the shared list. After all rows, the main store's scroll and equip
 * goods are grouped under their store_sort_ header rows, and onLanguageChange later fills names
 * and descriptions by id.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

using System;

public class StoreGoodContainer : DataContainer
{
    /// <summary>
    /// A repeated store name makes dic.Add throw, so that store is logged and its goods never join
    /// the shared list.
    /// </summary>
    private Dictionary<string, StoreGoodData> dic = new Dictionary<string, StoreGoodData>();
    /// <summary>
    /// Goods of every registered store in load order, then any from addGood; a good's index is its
    /// position here.
    /// </summary>
    private List<StoreGood> allList = new List<StoreGood>();

    public StoreGoodContainer()
    {
    }

    public override void setup()
    {
        base.setup();
        setup(database.storeGoodData.text);

        // setup itself does not call onLanguageChange, so names and descriptions stay as parsed
        // until the event fires.
        MyApp.instance.onLanguageChange += onLanguageChange;
    }

    public void setup(string content)
    {
        List<TableReader.Line> list = TableReader.read(content);

        string key = null;
        StoreGoodData v = null;
        // Not reset by beginStore: goods placed before a store's first section row take the
        // previous store's section, or item in the first store.
        StoreGoodType goodType = StoreGoodType.item;
        var scrollList = new List<StoreGood>();
        var equipList = new List<StoreGood>();
        var foodList = new List<StoreGood>();
        var itemList = new List<StoreGood>();

        for (int i = 0; i < list.Count; i++)
        {
            try
            {
                TableReader.Line line = list[i];

                string[] strArr = line.strArr;

                string cmd = strArr[0];
                setArgs(strArr);

                if (cmd == "beginStore")
                {
                    skip();
                    key = arg;
                    v = new StoreGoodData();
                    // The four lists are reused for every store; endStore copies them with ToArray
                    // before the next beginStore clears them.
                    scrollList.Clear();
                    equipList.Clear();
                    foodList.Clear();
                    itemList.Clear();
                }
                else if (cmd == "endStore")
                {
                    // An endStore with no beginStore before it leaves v null; this line throws and
                    // the row is logged.
                    v.scrollList = scrollList.ToArray();
                    v.equipList = equipList.ToArray();
                    v.foodList = foodList.ToArray();
                    v.itemList = itemList.ToArray();

                    // This local shadows the field, hence this.allList below; goods are ordered
                    // scroll, equip, food, item whatever their row order.
                    var allList = new List<StoreGood>();
                    allList.AddRange(scrollList);
                    allList.AddRange(equipList);
                    allList.AddRange(foodList);
                    allList.AddRange(itemList);
                    v.allList = allList.ToArray();

                    dic.Add(key, v);

                    for (int j = 0; j < v.allList.Length; j++)
                    {
                        // Shared indexes continue after earlier stores: with 10 goods already
                        // listed, this store's first good gets index 10.
                        ushort index = (ushort)this.allList.Count;
                        v.allList[j].index = index;
                        this.allList.Add(v.allList[j]);
                    }
                }
                else if (cmd == "scroll")
                {
                    goodType = StoreGoodType.scroll;
                }
                else if (cmd == "equip")
                {
                    goodType = StoreGoodType.equip;
                }
                else if (cmd == "food")
                {
                    goodType = StoreGoodType.food;
                }
                else if (cmd == "item")
                {
                    goodType = StoreGoodType.item;
                }
                else if (cmd.StartsWith("store_sort_"))
                {
                    var so = new StoreGood();
                    // A header uses the command as its id and keeps price and unlockLevel at 0, so
                    // the grouping filter never drops it.
                    so.id = cmd;
                    //由於是商店分類名稱，所以需要置空name字段，之後再設置
                    so.name = string.Empty;
                    so.describe = string.Empty;
                    so.goodType = goodType;
                    switch (goodType)
                    {
                        case StoreGoodType.scroll:
                            scrollList.Add(so);
                            break;
                        case StoreGoodType.equip:
                            equipList.Add(so);
                            break;
                        case StoreGoodType.food:
                            foodList.Add(so);
                            break;
                        case StoreGoodType.item:
                            itemList.Add(so);
                            break;
                    }
                }
                else if (cmd == "empty")
                {
                    var so = new StoreGood();
                    // A null id marks a blank slot: the grouping below skips it, but it still
                    // takes a place in its section and a shared index.
                    so.id = null;
                    so.name = string.Empty;
                    so.describe = string.Empty;
                    so.goodType = goodType;
                    switch (goodType)
                    {
                        case StoreGoodType.scroll:
                            scrollList.Add(so);
                            break;
                        case StoreGoodType.equip:
                            equipList.Add(so);
                            break;
                        case StoreGoodType.food:
                            foodList.Add(so);
                            break;
                        case StoreGoodType.item:
                            itemList.Add(so);
                            break;
                    }
                }
                else
                {
                    // Any other row is a good; a one-column row is rejected, logged and skipped.
                    if (strArr.Length >= 2)
                    {
                        var so = new StoreGood();
                        so.id = arg;
                        so.price = toInt(arg);
                        so.goodType = goodType;
                        so.unlockLevel = toInt(arg);
                        switch (goodType)
                        {
                            case StoreGoodType.scroll:
                                scrollList.Add(so);
                                break;
                            case StoreGoodType.equip:
                                equipList.Add(so);
                                break;
                            case StoreGoodType.food:
                                foodList.Add(so);
                                break;
                            case StoreGoodType.item:
                                itemList.Add(so);
                                break;
                        }
                    }
                    else
                    {
                        throw new System.Exception("格式錯誤");
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(string.Format("讀取Store在第{0}行發生錯誤：{1}\n{2}", list[i].lineNum, list[i].str, ex));
            }
        }

        //設置分類道具表的道具分類數據
        StoreGood[] goodArr;
        // This grouping runs outside the try, so a missing main store, or a kept good before the
        // first header while currentNewGoodSort is still null, throws out of setup.
        int sortCount;
        SortGood[] newGoodSortArr;
        SortGood currentNewGoodSort = null;
        //捲軸設置分類道具
        goodArr = getDefaultGoodData().scrollList;
        sortCount = 0;
        for (int i = 0; i < goodArr.Length; i++)
        {
            if (string.IsNullOrEmpty(goodArr[i].id))
            {
                continue;
            }
            if (goodArr[i].id.StartsWith("store_sort_"))
            {
                sortCount += 1;
            }
        }

        newGoodSortArr = new SortGood[sortCount];
        for (int i = 0; i < newGoodSortArr.Length; i++)
        {
            newGoodSortArr[i] = new SortGood();
        }
        sortCount = 0;
        // Headers were counted to size the array; this walk adds each good to the latest header's
        // group. Example: rows store_sort_a, g1, empty, g2 with unlockLevel 30, store_sort_b, g3
        // give group a with g1 and group b with g3.
        for (int i = 0; i < goodArr.Length; i++)
        {
            if (string.IsNullOrEmpty(goodArr[i].id))
            {
                continue;
            }
            // Goods with unlockLevel above 25 join no group but stay in scrollList.
            if (goodArr[i].unlockLevel > 25)
            {
                continue;
            }

            //如果是道具分類種類則開啟新的分類
            if (goodArr[i].id.StartsWith("store_sort_"))
            {
                currentNewGoodSort = newGoodSortArr[sortCount];
                currentNewGoodSort.id = goodArr[i].id;
                sortCount += 1;
            }
            else
            //否則繼續添加底下道具直到下一個分類種類
            {
                currentNewGoodSort.list.Add(goodArr[i]);
            }
        }
        getDefaultGoodData().sortScrollList = newGoodSortArr;
        //裝備設置分類道具
        goodArr = getDefaultGoodData().equipList;
        // currentNewGoodSort is not cleared between passes, so equip goods ahead of the first
        // equip header join the last scroll group.
        sortCount = 0;
        for (int i = 0; i < goodArr.Length; i++)
        {
            if (string.IsNullOrEmpty(goodArr[i].id))
            {
                continue;
            }
            if (goodArr[i].id.StartsWith("store_sort_"))
            {
                sortCount += 1;
            }
        }

        newGoodSortArr = new SortGood[sortCount];
        for (int i = 0; i < newGoodSortArr.Length; i++)
        {
            newGoodSortArr[i] = new SortGood();
        }
        sortCount = 0;
        for (int i = 0; i < goodArr.Length; i++)
        {
            if (string.IsNullOrEmpty(goodArr[i].id))
            {
                continue;
            }
            if (goodArr[i].unlockLevel > 25)
            {
                continue;
            }

            //如果是道具分類種類則開啟新的分類
            if (goodArr[i].id.StartsWith("store_sort_"))
            {
                currentNewGoodSort = newGoodSortArr[sortCount];
                currentNewGoodSort.id = goodArr[i].id;
                sortCount += 1;
            }
            else
            //否則繼續添加底下道具直到下一個分類種類
            {
                currentNewGoodSort.list.Add(goodArr[i]);
            }
        }
        getDefaultGoodData().sortEquipList = newGoodSortArr;
    }

    /// <summary>
    /// Throws KeyNotFoundException when no store named database.mainStoreName was registered.
    /// </summary>
    public StoreGoodData getDefaultGoodData()
    {
        return dic[database.mainStoreName];
    }

    public StoreGoodData getStoreData(string key)
    {
        return dic[key];
    }

    /// <summary>
    /// Takes the shared StoreGood.index, which is valid across stores and for goods from addGood.
    /// </summary>
    public StoreGood getGood(ushort index)
    {
        return allList[index];
    }

    // A good made outside the stores (the debug panel's items) takes the next index, so that a buy request can name it.
    public void addGood(StoreGood good)
    {
        good.index = (ushort)allList.Count;
        allList.Add(good);
    }

    public void onLanguageChange()
    {
        var stringTable = MyApp.instance.stringTable;

        // Every good in the shared list, headers included, gets its name from its id and its
        // description from id plus "_desc"; goods of a store that failed dic.Add are not reached.
        foreach (StoreGood so in allList)
        {
            so.name = stringTable.get(so.id);
            so.describe = stringTable.get(so.id + "_desc");
        }
    }
}

public class StoreGoodData
{
    public StoreGood[] scrollList;
    public StoreGood[] equipList;
    public StoreGood[] foodList;
    public StoreGood[] itemList;
    public StoreGood[] allList;
    //捲軸分類道具
    public SortGood[] sortScrollList;
    //裝備分類道具
    public SortGood[] sortEquipList;
    public StoreGoodData()
    {
    }

    /// <summary>
    /// Searches scroll, equip, food, then item and returns the first id match or null; blank slots
    /// hold a null id, so a null id returns the first blank slot.
    /// </summary>
    public StoreGood getStoreGood(string id)
    {
        StoreGood so = getStoreGood(id, scrollList);
        if (so != null)
        {
            return so;
        }
        so = getStoreGood(id, equipList);
        if (so != null)
        {
            return so;
        }
        so = getStoreGood(id, foodList);
        if (so != null)
        {
            return so;
        }
        so = getStoreGood(id, itemList);
        if (so != null)
        {
            return so;
        }
        return null;
    }

    /// <summary>
    /// index is a position in this store's own allList; it equals StoreGood.index only for the
    /// first store registered, so shared indexes belong in StoreGoodContainer.getGood.
    /// </summary>
    public StoreGood getStoreGood(ushort index)
    {
        return allList[index];
    }

    StoreGood getStoreGood(string id, StoreGood[] goodList)
    {
        if (goodList == null)
        {
            return null;
        }
        foreach (StoreGood good in goodList)
        {
            if (good.id == id)
            {
                return good;
            }
        }
        return null;
    }
}

[Serializable]
public class StoreGood
{
    [HideInInspector]
    public StoreGoodType goodType;
    public ushort index;
    public string name;
    public string id;
    public int price;
    public string describe;
    public int unlockLevel;
}

public class StoreGoodReader
{
    public StoreGoodReader()
    {
    }
}
