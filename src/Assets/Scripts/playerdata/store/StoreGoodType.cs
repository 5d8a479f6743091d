/*
 * consumable, drug and none all equal item's 0, so none compares equal to item.
 */
using UnityEngine;

public enum StoreGoodType
{
    item,
    food,
    equip,
    scroll,
    consumable = item,
    drug = item,
    none = item,
}
