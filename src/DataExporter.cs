/*
 * Dumps the game data held by Database.instance into tab-separated UTF-16 text files under
 * Assets/Resource, with one method each for buffs, skills, equipment, items and heroes. Each
 * method opens its own StreamWriter in overwrite mode, walks one container in list order, writes
 * rows and closes the writer. The methods share no state and can run in any order once
 * Database.instance and its containers are set up. Most columns are written only when they differ
 * from their default (false, zero, null, None), so an empty cell between two tabs stands for that
 * default. Nested data becomes extra rows that are marked by the tag in their first cell.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections.Generic;

public class DataExporter
{
    /// <summary>
    /// Writes one "buff" row for each BuffData in the buff container's list, followed by that
    /// buff's acc and effect rows. Every cell, including the last, is followed by a tab, and each
    /// row ends in CRLF.
    /// </summary>
    public void exportBuff()
    {
        // 設定檔路徑
        string path = "Assets/Resource/BuffDataContainer.txt";
        // Passing append false truncates any existing file. UnicodeEncoding.Unicode writes UTF-16
        // little-endian with a byte-order mark. The path is relative to the working directory,
        // which in the Unity editor is the project folder.
        StreamWriter sw = new StreamWriter(path, false, UnicodeEncoding.Unicode);

        BuffDataContainer container = Database.instance.buffDataContainer;
        // The list is read in order, so the file follows the container's order and is not sorted.
        List<BuffData> list = container.list;
        for (int i = 0; i < list.Count; i++)
        {
            BuffData data = list[i];
            sw.Write("buff\t");
            // A fixed literal second cell, the same on every buff row, so the buff name always
            // sits in the third column.
            sw.Write("辨識用名稱\t");
            sw.Write(data.buffName);
            sw.Write("\t");
            // Writes the number of effect groups, including empty groups that get no acc row
            // below. A null effects array leaves the cell empty instead of writing 0.
            if (data.effects != null)
                sw.Write(data.effects.Length);
            sw.Write("\t");
            sw.Write(data.tipDescribe);
            sw.Write("\t");
            // Sprite and other Unity references are written by object name; a null reference
            // leaves the cell blank.
            if (data.image != null)
                sw.Write(data.image.name);
            sw.Write("\t");
            // The enum is written by name through Write(object), and None is left blank.
            if (data.buffEffectHint != BuffEffectHint.None)
                sw.Write(data.buffEffectHint);
            sw.Write("\t");
            if (data.buffEffectElf != null)
                sw.Write(data.buffEffectElf.name);
            sw.Write("\t");
            // A boolean prints as "True" only when set, so false and empty read the same. Every
            // later flag column follows the same rule.
            if (data.showBuffTime)
                sw.Write(data.showBuffTime);
            sw.Write("\t");
            // buffTime is written even when zero, unlike most numeric columns.
            sw.Write(data.buffTime);
            sw.Write("\t");
            if (data.excludeBuffs != null)
            {
                // Joins excludeBuffs into one cell with ", ". For entries a, b, c this writes "a,
                // b, c"; the last index skips the separator, so nothing trails.
                for (int j = 0; j < data.excludeBuffs.Length; j++)
                {
                    sw.Write(data.excludeBuffs[j]);
                    if (j < data.excludeBuffs.Length - 1)
                        sw.Write(", ");
                }
            }
            sw.Write("\t");
            if (data.allowAcc)
                sw.Write(data.allowAcc);
            sw.Write("\t");
            // headHintName is written unconditionally, and a null string writes nothing.
            sw.Write(data.headHintName);
            sw.Write("\t");
            if (data.removeWhenHurt)
                sw.Write(data.removeWhenHurt);
            sw.Write("\t");
            if (data.removeWhenAttack)
                sw.Write(data.removeWhenAttack);
            sw.Write("\t");
            if(data.removeWhenMove)
                sw.Write(data.removeWhenMove);
            sw.Write("\t");
            if (data.removeWhenDeath)
                sw.Write(data.removeWhenDeath);
            sw.Write("\t");
            if (data.removeWhenSwitchScene)
                sw.Write(data.removeWhenSwitchScene);
            sw.Write("\t");
            sw.Write("\r\n");

            // Acc and effect rows carry no buff name, so they belong to the nearest buff row above
            // them.
            if (data.effects != null)
            {
                for (int j = 0; j < data.effects.Length; j++)
                {
                    BuffEffectData[] arr = data.effects[j].arr;
                    // Null or empty groups get no rows at all, so acc indexes can jump. If groups
                    // 0 and 2 are filled and group 1 is empty, only acc rows 0 and 2 appear.
                    if (arr == null || arr.Length == 0)
                        continue;
                    // An acc row holds the tag, a └ marker cell, then the group index j.
                    sw.Write("acc\t└\t");
                    sw.Write(j);
                    sw.Write("\r\n");

                    for (int k = 0; k < arr.Length; k++)
                    {
                        // The three tabs leave the second and third cells empty, so effect fields
                        // start in the fourth column, indented under the acc row.
                        sw.Write("effect\t\t\t");
                        BuffEffectData effect = arr[k];
                        sw.Write(effect.buffType);
                        sw.Write("\t");
                        // In effect rows, zero floats and ints are left blank. Nonzero values,
                        // negative ones included, are written.
                        if (effect.power != 0f)
                            sw.Write(effect.power);
                        sw.Write("\t");
                        if (effect.rate != 0f)
                            sw.Write(effect.rate);
                        sw.Write("\t");
                        // str is written even when null or empty, unlike needBuff and
                        // hitEffectName below, which are checked first.
                        sw.Write(effect.str);
                        sw.Write("\t");
                        if(effect.b)
                            sw.Write(effect.b);
                        sw.Write("\t");
                        if (effect.i != 0)
                            sw.Write(effect.i);
                        sw.Write("\t");
                        if (effect.i0 != 0)
                            sw.Write(effect.i0);
                        sw.Write("\t");
                        if(effect.attackCondition != 0)
                            sw.Write(effect.attackCondition);
                        sw.Write("\t");
                        if(effect.attackTypeCondition != 0)
                            sw.Write(effect.attackTypeCondition);
                        sw.Write("\t");
                        // A null string and an empty string both leave the cell blank.
                        if(!string.IsNullOrEmpty(effect.needBuff))
                            sw.Write(effect.needBuff);
                        sw.Write("\t");
                        if(effect.buffAccMagni != 0)
                            sw.Write(effect.buffAccMagni);
                        sw.Write("\t");
                        if(effect.doRemoveBuff)
                            sw.Write(effect.doRemoveBuff);
                        sw.Write("\t");
                        if(effect.range != 0f)
                            sw.Write(effect.range);
                        sw.Write("\t");
                        if(!string.IsNullOrEmpty(effect.hitEffectName))
                            sw.Write(effect.hitEffectName);
                        sw.Write("\t");
                        if(effect.isShow)
                            sw.Write(effect.isShow);
                        sw.Write("\t");
                        sw.Write("\r\n");
                    }
                }
            }
        }

        // Close flushes the remaining buffered text and releases the file.
        sw.Close();
    }

    /// <summary>
    /// Writes one "skill" row for each SkillDataGroup, then one "level" row for each SkillData in
    /// the group's dataArr, in the same tab-separated UTF-16 format as exportBuff.
    /// </summary>
    public void exportSkill()
    {
        // 設定檔路徑
        string path = "Assets/Resource/SkillDataContainer.txt";
        StreamWriter sw = new StreamWriter(path, false, UnicodeEncoding.Unicode);

        SkillDataContainer container = Database.instance.skillDataContainer;
        List<SkillDataGroup> list = container.list;
        for (int i = 0; i < list.Count; i++)
        {
            SkillDataGroup group = list[i];
            sw.Write("skill\t");
            sw.Write(group.sortID);
            sw.Write("\t");
            sw.Write(group.kindID);
            sw.Write("\t");
            // Writes the level count. dataArr must be non-null, both here and in the loop below,
            // since neither place checks it.
            sw.Write(group.dataArr.Length);
            sw.Write("\t");
            sw.Write(group.tipDescribe);
            sw.Write("\t");
            sw.Write(group.type);
            sw.Write("\t");
            // SkillElement.None and SkillAttackType.Null are the defaults that these two enum
            // columns leave blank.
            if (group.element != SkillElement.None)
                sw.Write(group.element);
            sw.Write("\t");
            if (group.attackType != SkillAttackType.Null)
                sw.Write(group.attackType);
            sw.Write("\t");
            // The icon is written by sprite name, and a missing sprite leaves the cell empty.
            if (group.iconSprite != null)
                sw.Write(group.iconSprite.name);
            sw.Write("\t");

            if (group.isForSelf)
                sw.Write(group.isForSelf);
            sw.Write("\t");
            sw.Write("\r\n");

            for (int j = 0; j < group.dataArr.Length; j++)
            {
                SkillData data = group.dataArr[j];

                // A level row holds the tag, a └ marker, then the zero-based level index j, so the
                // first level of a group is written as 0.
                sw.Write("level\t└\t");
                sw.Write(j);
                sw.Write("\t");
                sw.Write(data.cdName);
                sw.Write("\t");
                // Only a positive cdTime is written; zero or a negative value leaves the cell
                // blank.
                if (data.cdTime > 0f)
                    sw.Write(data.cdTime);
                sw.Write("\t");

                // actTimeArr must hold at least three entries or indexing throws. All three are
                // written, even when zero.
                sw.Write(data.actTimeArr[0]);
                sw.Write("\t");
                sw.Write(data.actTimeArr[1]);
                sw.Write("\t");
                sw.Write(data.actTimeArr[2]);
                sw.Write("\t");

                if (data.hideDamageText)
                    sw.Write(data.hideDamageText);
                sw.Write("\t");

                if (data.countHurtDefend > 0)
                    sw.Write(data.countHurtDefend);
                sw.Write("\t");
                sw.Write(data.hitEffectName);
                sw.Write("\t");

                // Costs are folded into fixed hp, mp and sp columns. If several costs share a
                // type, the last one wins: costs mp 5 then mp 8 put 8 in the mp column. Any other
                // cost type has no column.
                SkillCostData hpCost = null;
                SkillCostData mpCost = null;
                SkillCostData spCost = null;
                if (data.costs != null)
                {
                    for (int k = 0; k < data.costs.Length; k++)
                    {
                        SkillCostData cost = data.costs[k];
                        if (cost.costType == SkillCostType.hp)
                            hpCost = cost;
                        if (cost.costType == SkillCostType.mp)
                            mpCost = cost;
                        if (cost.costType == SkillCostType.sp)
                            spCost = cost;
                    }
                }
                if(hpCost != null)
                    sw.Write(hpCost.value);
                sw.Write("\t");
                if (mpCost != null)
                    sw.Write(mpCost.value);
                sw.Write("\t");
                if (spCost != null)
                    sw.Write(spCost.value);
                sw.Write("\t");

                // All buffs share one cell. Fields inside a buff are separated by ", " and buffs
                // by "; ", so two buffs give name, chances, acc, accLimit; name, chances, acc,
                // accLimit.
                if (data.buffs != null)
                {
                    for (int k = 0; k < data.buffs.Length; k++)
                    {
                        SkillBuffData buff = data.buffs[k];
                        sw.Write(buff.name);
                        sw.Write(", ");
                        sw.Write(buff.chances);
                        sw.Write(", ");
                        sw.Write(buff.acc);
                        sw.Write(", ");
                        sw.Write(buff.accLimit);
                        if (k < data.buffs.Length - 1)
                            sw.Write("; ");
                    }
                }
                sw.Write("\t");

                // From here on, zero floats and ints and false flags are blank. String-like fields
                // such as nextSkill, str, buildingName and pattern are written unconditionally.
                if (data.range != 0f)
                    sw.Write(data.range);
                sw.Write("\t");
                if (data.dis != 0f)
                    sw.Write(data.dis);
                sw.Write("\t");
                if (data.speed != 0f)
                    sw.Write(data.speed);
                sw.Write("\t");
                if (data.angleRange != 0f)
                    sw.Write(data.angleRange);
                sw.Write("\t");
                if (data.angleOrigion != 0f)
                    sw.Write(data.angleOrigion);
                sw.Write("\t");
                if (data.angleDis != 0f)
                    sw.Write(data.angleDis);
                sw.Write("\t");
                if (data.damage != 0f)
                    sw.Write(data.damage);
                sw.Write("\t");
                if (data.hurtTime != 0f)
                    sw.Write(data.hurtTime);
                sw.Write("\t");
                if (data.attackBackPower != 0f)
                    sw.Write(data.attackBackPower);
                sw.Write("\t");

                if(data.isNotHurt)
                    sw.Write(data.isNotHurt);
                sw.Write("\t");

                if (data.dashPower != 0f)
                    sw.Write(data.dashPower);
                sw.Write("\t");

                if(data.isAttackSkill)
                    sw.Write(data.isAttackSkill);
                sw.Write("\t");
                if(data.doCheckPenetrate)
                    sw.Write(data.doCheckPenetrate);
                sw.Write("\t");

                if (data.size != 0f)
                    sw.Write(data.size);
                sw.Write("\t");
                if (data.delayTime != 0f)
                    sw.Write(data.delayTime);
                sw.Write("\t");
                if (data.lifeTime != 0f)
                    sw.Write(data.lifeTime);
                sw.Write("\t");
                if(data.isPenetrate)
                    sw.Write(data.isPenetrate);
                sw.Write("\t");
                if(data.ignoreSelf)
                    sw.Write(data.ignoreSelf);
                sw.Write("\t");
                if(data.ignoreEnemy)
                    sw.Write(data.ignoreEnemy);
                sw.Write("\t");
                sw.Write(data.nextSkill);
                sw.Write("\t");
                sw.Write(data.nextSkillLevel);
                sw.Write("\t");
                if(data.deadExplode)
                    sw.Write(data.deadExplode);
                sw.Write("\t");
                if(data.quickLoadCount != 0)
                    sw.Write(data.quickLoadCount);
                sw.Write("\t");
                if(data.count != 0)
                    sw.Write(data.count);
                sw.Write("\t");
                if(data.rotateBullet)
                    sw.Write(data.rotateBullet);
                sw.Write("\t");
                if(data.block)
                    sw.Write(data.block);
                sw.Write("\t");
                sw.Write(data.str);
                sw.Write("\t");
                sw.Write(data.buildingName);
                sw.Write("\t");
                sw.Write(data.pattern);
                sw.Write("\t");
                if(data.isForSelf)
                    sw.Write(data.isForSelf);
                sw.Write("\t");
                if(data.isBuffSelf)
                    sw.Write(data.isBuffSelf);
                sw.Write("\t");

                if(data.roll != 0f)
                    sw.Write(data.roll);
                sw.Write("\t");
                if(data.coverLevel != 0)
                    sw.Write(data.coverLevel);
                sw.Write("\t");
                if(data.f0 != 0f)
                    sw.Write(data.f0);
                sw.Write("\t");
                if (data.f1 != 0f)
                    sw.Write(data.f1);
                sw.Write("\t");
                if (data.f2 != 0f)
                    sw.Write(data.f2);
                sw.Write("\t");
                if (data.isHighestPriority)
                    sw.Write(data.isHighestPriority);
                sw.Write("\t");
                // The three prefab columns hold object names and stay blank for null references.
                if (data.prefab != null)
                    sw.Write(data.prefab.name);
                sw.Write("\t");
                if (data.prefabOrigin != null)
                    sw.Write(data.prefabOrigin.name);
                sw.Write("\t");
                if (data.prefabTarget != null)
                    sw.Write(data.prefabTarget.name);
                sw.Write("\t");
                sw.Write("\r\n");
            }
        }

        sw.Close();
    }

    /// <summary>
    /// Writes one "equip" row for each EquipData in entityDataContainer.equipDataList, holding sort
    /// ID, kind ID, icon sprite name and buff name.
    /// </summary>
    public void exportEquip()
    {
        // 設定檔路徑
        string path = "Assets/Resource/EquipDataTable.txt";
        StreamWriter sw = new StreamWriter(path, false, UnicodeEncoding.Unicode);

        List<EquipData> list = Database.instance.entityDataContainer.equipDataList;
        for (int i = 0; i < list.Count; i++)
        {
            EquipData data = list[i];
            sw.Write("equip\t");
            sw.Write(data.sortID);
            sw.Write("\t");
            sw.Write(data.kindID);
            sw.Write("\t");
            if (data.iconSprite != null)
                sw.Write(data.iconSprite.name);
            sw.Write("\t");
            // buffName is written unconditionally; a null string writes nothing.
            sw.Write(data.buffName);
            sw.Write("\t");
            sw.Write("\r\n");
        }

        sw.Close();
    }

    /// <summary>
    /// Writes one "item" row for each ItemData in entityDataContainer.itemDataList, holding IDs,
    /// icon and prefab names, usage, cooldown, action times and recovery amounts.
    /// </summary>
    public void exportItem()
    {
        // 設定檔路徑
        string path = "Assets/Resource/ItemDataTable.txt";
        StreamWriter sw = new StreamWriter(path, false, UnicodeEncoding.Unicode);

        List<ItemData> list = Database.instance.entityDataContainer.itemDataList;
        for (int i = 0; i < list.Count; i++)
        {
            ItemData data = list[i];
            sw.Write("item\t");
            sw.Write(data.sortID);
            sw.Write("\t");
            sw.Write(data.kindID);
            sw.Write("\t");
            if (data.iconSprite != null)
                sw.Write(data.iconSprite.name);
            sw.Write("\t");
            if (data.prefab != null)
                sw.Write(data.prefab.name);
            sw.Write("\t");

            sw.Write(data.usage);
            sw.Write("\t");
            sw.Write(data.cdName);
            sw.Write("\t");
            // Unlike exportSkill, cdTime and the three actTimeArr entries are written even when
            // zero. actTimeArr must hold at least three entries.
            sw.Write(data.cdTime);
            sw.Write("\t");
            sw.Write(data.actTimeArr[0]);
            sw.Write("\t");
            sw.Write(data.actTimeArr[1]);
            sw.Write("\t");
            sw.Write(data.actTimeArr[2]);
            sw.Write("\t");

            // The recovery amounts are blank when zero.
            if (data.recoverHp != 0f)
                sw.Write(data.recoverHp);
            sw.Write("\t");
            if (data.recoverMp != 0f)
                sw.Write(data.recoverMp);
            sw.Write("\t");
            if (data.recoverSp != 0f)
                sw.Write(data.recoverSp);
            sw.Write("\t");

            sw.Write("\r\n");
        }

        sw.Close();
    }

    /// <summary>
    /// Writes each hero as a block of key-value rows instead of a single row: hero, mainSkill,
    /// spSkill, the two max values, describe, feature, one ability row per entry, then an empty
    /// line that closes the block.
    /// </summary>
    public void exportHero()
    {
        // 設定檔路徑
        string path = "Assets/Resource/HeroDataTable.txt";
        StreamWriter sw = new StreamWriter(path, false, UnicodeEncoding.Unicode);

        // dataArr is walked with foreach, so heroes are written in array order.
        HeroData[] arr = Database.instance.heroDataContainer.dataArr;
        foreach (HeroData data in arr)
        {
            sw.Write("hero\t");
            sw.Write(data.hero);
            sw.Write("\r\n");

            sw.Write("mainSkill\t");
            sw.Write(data.atkSkillName);
            sw.Write("\r\n");

            sw.Write("spSkill\t");
            sw.Write(data.spSkillName);
            sw.Write("\r\n");

            sw.Write("heroValueMax\t");
            // The int cast makes each of these two cells a plain integer.
            sw.Write((int)data.heroValueMax);
            sw.Write("\r\n");
            sw.Write("heroLevelMax\t");
            sw.Write((int)data.heroLevelMax);
            sw.Write("\r\n");

            sw.Write("describe\t");
            string describe = data.describe;
            // A line break would split the block, so each one becomes the token __n. CRLF is
            // replaced before LF: "a\r\nb\nc" becomes "a__nb__nc", whereas the reverse order would
            // leave "a\r__nb__nc". describe, feature and every ability describe must be non-null.
            describe = describe.Replace("\r\n", "__n").Replace("\n", "__n");
            sw.Write(describe);
            sw.Write("\r\n");

            sw.Write("feature\t");
            string feature = data.feature;
            feature = feature.Replace("\r\n", "__n").Replace("\n", "__n");
            sw.Write(feature);
            sw.Write("\r\n");

            for (int i = 0; i < data.abilityArr.Length; i++)
            {
                HeroAbilityData ability = data.abilityArr[i];
                sw.Write("ability\t");
                // isSkill prints as True or False here; unlike the flag columns above, false is
                // written out.
                sw.Write(ability.isSkill);
                sw.Write("\t");
                // Uses Unity's object-to-bool conversion, so a missing or destroyed image leaves
                // the cell blank.
                if (ability.img)
                    sw.Write(ability.img.name);
                sw.Write("\t");
                string str = ability.describe;
                str = str.Replace("\r\n", "__n").Replace("\n", "__n");
                sw.Write(str);
                sw.Write("\r\n");
            }
            // An empty line separates one hero block from the next.
            sw.Write("\r\n");
        }

        sw.Close();
    }
}
