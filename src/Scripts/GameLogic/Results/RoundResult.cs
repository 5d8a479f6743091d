/*
 * Holds one round's statistics and money breakdown, and converts the equipped items to a compact
 * comma-separated string and back. setEquips fills parallel index and level arrays from an equip
 * body, then encodes them into equipsMsg. readEquips rebuilds five slots from that string.
 */
using System;
using UnityEngine;

public class RoundResult
{
    public float damageValue;
    public float damageToBoss;
    public ushort deathCount;
    public float hurtValue;
    public ushort killCount;
    public ushort killBossCount;
    public Int32 earnedMoney;
    public float ateFood;
    public ushort bossScore;
    public ushort killJelly;
    public ushort openBox;
    public string equipsMsg;

    public ushort[] equips;
    public byte[] equipsLevel;

    public byte altarCount;

    public Int32 lastMoney;
    public Int32 damageMoney;
    public Int32 jellyMoney;
    public Int32 otherMoney;
    public Int32 rankMoney;

    public RoundResult()
    {
    }

    public void countEarnedMoney()
    {
        // lastMoney and rankMoney are not summed; 100 damage, 20 jelly and 5 other give 125.
        earnedMoney = damageMoney + jellyMoney + otherMoney;
    }

    public void setEquips(EquipBody equipBody)
    {
        equips = new ushort[equipBody.equipSlotArr.Length];
        equipsLevel = new byte[equipBody.equipSlotArr.Length];

        for (int i = 0; i < equipBody.equipSlotArr.Length; i++)
        {
            EquipSlot slot = equipBody.equipSlotArr[i];
            ItemInfo item = slot.item;
            // ushort.MaxValue marks an empty slot and is skipped when encoding.
            equips[i] = ushort.MaxValue;
            if (item == null)
                continue;

            // The first three slots hold skills: item.value is the skill index and the level comes
            // from the skill data.
            if (i < 3)
            {
                ushort skillIndex = (ushort)item.value;
                SkillData skillData = Database.instance.getSkillData(skillIndex);
                equips[i] = skillIndex;
                equipsLevel[i] = (byte)skillData.level;
            }
            else
            {
                equips[i] = item.data.index;
                equipsLevel[i] = (byte)item.value;
            }
        }

        equipsMsg = string.Empty;
        // Each slot writes its level digits then its index digits, and empty slots leave an empty
        // field, so level 3 index 12 plus an empty slot gives "312,".
        for (int i = 0; i < equips.Length; i++)
        {
            if (equips[i] != ushort.MaxValue)
            {
                equipsMsg += equipsLevel[i];
                equipsMsg += equips[i];
            }

            if (i < equips.Length - 1)
                equipsMsg += ",";
        }
    }

    public void readEquips()
    {
        string[] equipStr;

        if (!string.IsNullOrEmpty( equipsMsg ))
            equipStr = equipsMsg.Split(',');
        else
            equipStr = new string[ 5 ];

        equips = new ushort[5];
        equipsLevel = new byte[5];

        for (int i = 0; i < equips.Length; i++)
            equips[i] = ushort.MaxValue;

        // The mismatch is only logged; the loop below still reads five fields.
        if (equipStr.Length != equips.Length)
            Debug.Log("equipStr.Length != equips.Length");

        for (int i = 0; i < equips.Length; i++)
        {
            if (string.IsNullOrEmpty(equipStr[i]) )
            {
                equips[i] = ushort.MaxValue;
                continue;
            }

            // Only the first character is taken as the level, so "312" decodes as level 3, index
            // 12, and levels above 9 do not round-trip.
            equipsLevel[i] = byte.Parse(equipStr[i][0].ToString());
            equips[i] = ushort.Parse(equipStr[i].Substring(1));
        }
    }
}
