using UnityEngine;

public enum StoreGoodType
{
    item,
    food,
    equip,
    scroll,
}
