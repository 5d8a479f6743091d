/*
 * A category id and the store goods listed under it.
 */
using System.Collections.Generic;

/// <summary>
/// 商店的道具分類("store_sort_"開頭)與底下的道具
/// </summary>
public class SortGood
{
    public string id;
    public List<StoreGood> list = new List<StoreGood>();
}
