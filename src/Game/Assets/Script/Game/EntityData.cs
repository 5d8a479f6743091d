/*
 * Builds the catalogue of entity kinds. setup() clears it, adds the inspector-assigned prefab
 * entries, and then parses the item table and the equip table text into ItemData and EquipData.
 * Every entry goes through addData, which gives it an index equal to its position in entityList
 * and files it by kindID, so lookups work both by string and by ushort index. A row that throws
 * while being parsed is logged with its line number and skipped, and loading continues with the
 * next row. UsageData subclasses report through valueType how their stored value is read.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EntityDataContainer : DataContainer
{
    public List<ItemData> itemDataList;
    public List<EquipData> equipDataList;
    public List<EntityData> prefabList;

    public List<EntityData> entityList = new List<EntityData>();
    Dictionary<string, EntityData> entityDic = new Dictionary<string, EntityData>();

    /// <summary>
    /// Logs an error and returns null for an unknown kindID.
    /// </summary>
    public EntityData getData(string kindID)
    {
        if (entityDic.ContainsKey(kindID))
            return entityDic[kindID];
        Debug.LogError("找不到EntityData : " + kindID);
        return null;
    }

    /// <summary>
    /// The cast throws if the stored entry is not a T.
    /// </summary>
    public T getData<T>(string kindID) where T : EntityData
    {
        if (entityDic.ContainsKey(kindID))
            return (T)entityDic[kindID];
        Debug.LogError("找不到EntityData : " + kindID);
        return null;
    }

    /// <summary>
    /// Out-of-range indices throw; the as-cast returns null when the entry is not a T.
    /// </summary>
    public T getData<T>(ushort index) where T : EntityData
    {
        return entityList[index] as T;
    }

    public EntityData getData(ushort index)
    {
        return entityList[index];
    }

    /// <summary>
    /// Uses the entry's own prefab if set. Otherwise items and equips share the stuff icon prefab,
    /// and any other kind gets null.
    /// </summary>
    public GameObject getPrefab(string kindID)
    {
        var data = getData(kindID);
        if (data.prefab != null)
            return data.prefab;
        else if (data is UsageData)
            return Database.instance.stuffIconPrefab;
        return null;
    }

    public override void setup()
    {
        base.setup();
        // Both collections are cleared so indices restart at 0. Prefab entries get the lowest
        // indices, then items, then equips, so changing this order changes every index.
        entityList.Clear();
        entityDic.Clear();
        for (int i = 0; i < prefabList.Count; ++i)
        {
            var d = prefabList[i];
            addData(d);
        }
        setupItem(database.itemDataTable.text);
        setupEquip(database.equipDataTable.text);
    }

    void setupItem(string content)
    {
        itemDataList = new List<ItemData>();
        var arr = TableReader.read(content);
        for (int i = 0; i < arr.Count; ++i)
        {
            try
            {
                var strArr = arr[i].strArr;
                // Only rows whose first cell is "item" become ItemData; other rows are read and
                // ignored.
                var head = strArr[0];
                setArgs(strArr);
                skip();
                if (head == "item")
                {
                    var d = new ItemData();
                    skip();
                    // itemIndex is the row's position among all rows read from the table, not its
                    // position in itemDataList.
                    d.itemIndex = (ushort)i;
                    // Fields come from successive reads of arg, so the order of these assignments
                    // follows the table's column order.
                    d.kindID = arg;
                    d.iconName = arg;
                    setupImage(d);
                    d.prefab = getEnt(arg);
                    d.usage = toEnum<ItemUsage>(arg);
                    d.useImmediately = toBool(arg);
                    d.affectedBySp = toBool(arg);
                    d.cdName = arg;
                    d.cdTime = toFloat(arg);
                    d.actTimeArr = new float[3];
                    d.actTimeArr[0] = toFloat(arg);
                    d.actTimeArr[1] = toFloat(arg);
                    d.actTimeArr[2] = toFloat(arg);
                    d.recoverHp = toFloat(arg);
                    d.recoverMp = toFloat(arg);
                    d.recoverSp = toFloat(arg);
                    d.buffName = arg;
                    d.buffAcc = toInt(arg);

                    var hs = arg;
                    // An optional cell holding a comma-separated list of Hero names, with double
                    // quotes trimmed; an empty cell leaves specifiedHero null. A name that does
                    // not parse throws, and the whole row is skipped.
                    if (!string.IsNullOrEmpty(hs))
                    {
                        var hList = new List<Hero>();
                        trimDoubleQuotes(ref hs);
                        var args = hs.Split(',');
                        for (int idx = 0; idx < args.Length; idx++)
                        {
                            var hName = args[idx];
                            var h = toEnum<Hero>(hName);
                            hList.Add(h);
                        }
                        d.specifiedHero = hList.ToArray();
                    }

                    d.shadowScale = toFloat(arg);
                    d.lifeTime = toFloat(arg);
                    d.sound = arg;
                    addData(d);
                    itemDataList.Add(d);
                }
            }
            catch (Exception ex)
            {
                // Logging and continuing means one bad row drops only that entry.
                Debug.LogError(string.Format("讀取Item在第{0}行發生錯誤：{1}\n{2}", arr[i].lineNum, arr[i].str, ex));
            }
        }
    }

    void setupEquip(string content)
    {
        equipDataList = new List<EquipData>();
        var arr = TableReader.read(content);
        for (int i = 0; i < arr.Count; ++i)
        {
            try
            {
                var strArr = arr[i].strArr;
                var head = strArr[0];
                setArgs(strArr);
                skip();
                if (head == "equip")
                {
                    // Equip rows carry only kindID, icon name and buff name; the other fields keep
                    // their defaults.
                    var d = new EquipData();
                    skip();
                    d.itemIndex = (ushort)i;
                    d.kindID = arg;
                    d.iconName = arg;
                    setupImage(d);

                    d.buffName = arg;

                    addData(d);
                    equipDataList.Add(d);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("讀取Item在第{0}行發生錯誤：{1}\n{2}", arr[i].lineNum, arr[i].str, ex));
            }
        }
    }

    /// <summary>
    /// The index is taken from the list count before adding. Dictionary.Add throws on a duplicate
    /// kindID, which the table loaders catch and log.
    /// </summary>
    public void addData(EntityData d)
    {
        d.index = (ushort)entityList.Count;
        entityList.Add(d);
        entityDic.Add(d.kindID, d);
    }
}

[Serializable]
public class EntityData
{
    public ushort index;
    public string kindID;
    public string sortID;
    public string iconName;
    public Sprite iconSprite;
    public Texture _debugTexture;
    public GameObject prefab;
    public ushort itemIndex;

    public override string ToString()
    {
        // Formats as "sortID:kindID".
        return sortID + ":" + kindID;
    }
}

[Serializable]
public class UsageData : EntityData
{
    public string tipDescribe;
    public short valueMax;
    public bool taskItem;

    public virtual ItemValueType valueType { get { return ItemValueType.Amount; } }
}

[Serializable]
public class ItemData : UsageData
{
    public ItemUsage usage;
    public bool useImmediately;
    public bool affectedBySp;
    public string buffName;
    public int buffAcc;
    public string cdName;
    public float cdTime;
    public float recoverHp;
    public float recoverMp;
    public float recoverSp;
    public Hero[] specifiedHero;
    public float shadowScale;
    public float lifeTime;
    public string sound;
    /// <summary>
    /// Three action times, filled in table order by setupItem.
    /// </summary>
    public float[] actTimeArr = new float[3];

    public override ItemValueType valueType
    {
        get
        {
            // Hero fragments store an owner rather than a count.
            if (usage == ItemUsage.HeroFragment)
            {
                return ItemValueType.Owner;
            }
            return ItemValueType.Amount;
        }
    }
}

[Serializable]
public class EquipData : UsageData
{
    public EquipPart part;
    public string buffName;

    public override ItemValueType valueType
    {
        get
        {
            // Scrolls store a skill index and part None stores a level; every other part has no
            // stored value.
            if (part == EquipPart.Scroll)
            {
                return ItemValueType.SkillIndex;
            }
            else if (part == EquipPart.None)
            {
                return ItemValueType.Level;
            }
            return ItemValueType.None;
        }
    }
}
