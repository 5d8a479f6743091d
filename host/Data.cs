// Stands in for the Database object's inspector values: the data/ tables as TextAssets, the data containers and the
// prefabs that the editor assigned (blank placeholders).
using System;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static void setupDatabase(Database db)
    {
        db.versionData = text("versionData");
        db.databaseValue = text("databaseValue");
        db.stringTableTxt = new[] { text("stringTable_tchinese"), text("stringTable_english"), text("stringTable_schinese") };
        db.mapLevelData = text("mapLevelData");
        db.storeGoodData = text("storeGoodData");
        db.itemDataTable = text("itemDataTable");
        db.equipDataTable = text("equipDataTable");
        db.skillDataTable = text("skillDataTable");
        db.buffDataTable = text("buffDataTable");
        db.entityValueTable = text("entityValueTable");
        db.heroDataTable = text("heroDataTable");

        db.dataInsTemp = ScriptableObject.CreateInstance<DataInsTemp>();
        db.entityDataContainer = ScriptableObject.CreateInstance<EntityDataContainer>();
        setupPlayPrefabs(db);
        db.heroDataContainer = ScriptableObject.CreateInstance<HeroDataContainer>();
        // The heroes that the hero table holds (the first ones of the enum).
        Hero[] heroes = Enum.GetValues(typeof(Hero)).Cast<Hero>().Where(h => Array.IndexOf(db.heroDataTable.text.Split('\n'), "hero\t" + h) >= 0).ToArray();
        db.heroDataContainer.dataArr = new HeroData[heroes.Length];
        foreach (Hero hero in heroes) {
            db.heroDataContainer.dataArr[(int)hero] = new HeroData {
                hero = hero, prefab = heroModel(hero.ToString()), headImg = new Sprite { name = "head_" + hero }
            };
        }
        db.soundDataList = ScriptableObject.CreateInstance<SoundDataList>();
    }
}
