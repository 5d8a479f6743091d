/*
 * create only fills a kind ID and value. drop places an item entity at a random offset through the
 * entity factory. getItemLevel reads level bounds either from skill data or from the item's data
 * and buff.
 */
using UnityEngine;

// 物品模組:依種類產生物品、把物品掉到地上、算裝備/卷軸的等級
public class ItemModule : NetModuleBase
{
    public ItemInfo create(string kindID, short value = 0)
    {
        ItemInfo item = new ItemInfo();
        item.kindID = kindID;
        item.value = value;
        return item;
    }

    //dis:散開的距離 boundsPower:落地彈跳力
    public void drop(Vector2 pos, ItemInfo item, float dis = 1, float boundsPower = 1, float scatterSpeed = 1)
    {
        // Returns before any map or factory access when isNotServer is true, so no item entity is
        // made here.
        if (isNotServer)
        {
            return;
        }
        Vector2 dropPos = pos + MyUtility.getRandomVector2(dis);
        if (Map.isWall(myGame.mapModule.getTile(dropPos)))
        {
            dropPos = pos;//散到牆裡就掉在原地
        }
        myGame.entityFactory.createItem(item, dropPos, boundsPower);
    }

    public void getItemLevel(ItemInfo item, out int level, out int levelMax)
    {
        if (item.valueType == ItemValueType.SkillIndex)
        {
            SkillData skill = data.getSkillData((ushort)item.value);
            level = skill.level;
            levelMax = skill.levelMax;
            return;
        }
        // For items that are not skills, the stored value is itself the current level.
        level = item.value;
        levelMax = item.data.valueMax;
        EquipData equip = item.data as EquipData;
        if (equip != null && !string.IsNullOrEmpty(equip.buffName))
        {
            // For example, a buff with 4 effect entries gives levelMax 3, replacing valueMax,
            // while level still comes from item.value.
            levelMax = data.getBuffData(equip.buffName).effects.Length - 1;//同EquipBody.upgrade
        }
    }
}
