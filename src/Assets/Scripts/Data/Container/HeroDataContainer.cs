/*
 * Fills the HeroData entries already present in dataArr from a tab-separated hero table. setup
 * walks the rows in order, and a "hero" row chooses which entry the later rows write into, until
 * the next "hero" row. Ability rows gather in a list that becomes the current hero's abilityArr
 * when the next hero starts or the table ends. A row that throws is logged with its line number,
 * and reading continues. HeroData then picks a prefab and an animation prefix for each skin.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

using System;

public class HeroDataContainer : DataContainer
{
    /// <summary>
    /// Indexed by the integer value of Hero; the table writes only into existing entries and never
    /// grows the array.
    /// </summary>
    public HeroData[] dataArr;

    public HeroDataContainer()
    {
    }

    /// <summary>
    /// Returns null when dataArr is unset or heroIndex is at or past its end.
    /// </summary>
    public HeroData getHeroData(int heroIndex)
    {
        if (dataArr == null)
        {
            return null;
        }

        if (heroIndex >= dataArr.Length)
        {
            return null;
        }

        return dataArr[heroIndex];
    }

    public override void setup()
    {
        base.setup();
        setup(database.heroDataTable.text);
	}

    void setup(string content)
    {
        List<TableReader.Line> list = TableReader.read(content);
        HeroData heroData = null;
        List<HeroAbilityData> abilityList = null;

        for (int i = 0; i < list.Count; i++)
        {
            try
            {
                string[] strArr = list[i].strArr;

                string cmd = strArr[0];
                setArgs(strArr);
                skip();

				if (cmd == "hero")
                {
                    // Copies the previous hero's abilities before switching; the last hero is
                    // flushed after the loop.
                    if (heroData != null)
                    {
                        if (abilityList != null)
                        {
                            heroData.abilityArr = abilityList.ToArray();
                        }
                    }

                    int heroIndex = (int)toEnum<Hero>(arg, Hero.Prisoner);
                    // An index past dataArr's end makes heroData null, so the next line throws and
                    // is logged, as is every later row up to the next valid "hero" row.
                    heroData = getHeroData(heroIndex);
                    heroData.index = heroIndex;
                    // A fresh list per hero, so a hero with no ability rows ends with an empty
                    // abilityArr, not null.
                    abilityList = new List<HeroAbilityData>();
                }
                else if (cmd == "mainSkill")
                {
                    heroData.atkSkillName = arg;
                }
                else if (cmd == "spSkill")
                {
                    heroData.spSkillName = arg;
                }
                else if (cmd == "heroValueMax")
                {
                    // The cast keeps the low 8 bits in the default unchecked context: 300 becomes
                    // 44.
                    heroData.heroValueMax = (byte)toInt(arg);
                }
                else if (cmd == "heroLevelMax")
                {
                    heroData.heroLevelMax = (byte)toInt(arg);
                }
                else if (cmd == "describe")
                {
                    heroData.describe = arg;
                }
                else if (cmd == "feature")
                {
                    heroData.feature = arg;
                }
                else if (cmd == "story")
                {
                    heroData.story = arg;
                }
                else if (cmd == "ability")
                {
                    var ha = new HeroAbilityData();
                    ha.isSkill = toBool(arg);
                    ha.imgName = arg;
                    ha.describe = arg;
                    abilityList.Add(ha);
                }
                else if (cmd == "showHeroValue")
                {
                    heroData.showHeroValue = toBool(arg);
                }
                else if (cmd == "skinForPro")
                {
                    heroData.skinForPro = toBool(arg);
                }
                else if (cmd == "walkSoundName")
                {
                    heroData.walkSoundName = arg;
                }
                else if (cmd == "walkPitchValue")
                {
                    heroData.walkPitchValue = toFloat(arg);
                }
                else if(cmd == "headDescribe")
                {
                    heroData.headDescribe = arg;
                }
                else if(cmd == "animNamePrefix")
                {
                    // Keeps every column after the command, in order: columns a and b give ["a",
                    // "b"], and skin 0 uses "a".
                    heroData.animNamePrefix = new string[strArr.Length - 1];
                    for(int j = 0; j < heroData.animNamePrefix.Length; j++)
                    {
                        heroData.animNamePrefix[j] = strArr[j + 1];
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(string.Format("讀取HeroData在第{0}行發生錯誤：{1}\n{2}", list[i].lineNum, list[i].str, ex));
            }
        }

        if (heroData != null)
        {
            if (abilityList != null)
            {
                heroData.abilityArr = abilityList.ToArray();
            }
        }
    }
}

/// <summary>
/// setup writes index and every HideInInspector field except anim, anim_back, anim_side and
/// heroMapDec; hero, prefab, prefab2 and headImg are not touched by it.
/// </summary>
[Serializable]
public class HeroData
{
    public int index;
    public Hero hero;
    public GameObject prefab;
    public GameObject prefab2;

    [HideInInspector]
    public string atkSkillName;
    [HideInInspector]
    public string spSkillName;

    [HideInInspector]
    public byte heroValueMax;
    [HideInInspector]
    public byte heroLevelMax;

    [HideInInspector]
    public RuntimeAnimatorController anim;
    [HideInInspector]
    public RuntimeAnimatorController anim_back;
    [HideInInspector]
    public RuntimeAnimatorController anim_side;

    public Sprite headImg;

    [HideInInspector]
    public string describe;
    [HideInInspector]
    public string feature;
    [HideInInspector]
    public string story;
    
    [HideInInspector]
    public HeroAbilityData[] abilityArr;

    [HideInInspector]
    public bool showHeroValue;
    [HideInInspector]
    public bool skinForPro;
    [HideInInspector]
    public string walkSoundName;
    [HideInInspector]
    public float walkPitchValue;
    [HideInInspector]
    public string heroMapDec;
    [HideInInspector]
    public string[] animNamePrefix;
    [HideInInspector]
    public string headDescribe;

    /// <summary>
    /// Skin 1 gets prefab2 when it is assigned; any other skin, or skin 1 without prefab2, gets
    /// prefab.
    /// </summary>
    public GameObject getPrefab(int skin)
    {
        if (skin == 1)
        {
            if (prefab2 != null)
            {
                return prefab2;
            }
            return prefab;
        }
        return prefab;
    }

    /// <summary>
    /// Empty when no prefixes were read; a skin at or past the end falls back to the first prefix,
    /// so with two prefixes skin 3 uses index 0.
    /// </summary>
    public string getAnimPrefix(int skin)
    {
        if(animNamePrefix == null || animNamePrefix.Length == 0)
        {
            return string.Empty;
        }

        if(skin >= animNamePrefix.Length)
        {
            skin = 0;
        }

        return animNamePrefix[skin];
    }
}

/// <summary>
/// img is not set by the table reader; ability rows fill only isSkill, imgName and describe.
/// </summary>
[Serializable]
public class HeroAbilityData
{
    public bool isSkill;
    public Sprite img;
    public string imgName;
    public string describe;
}
