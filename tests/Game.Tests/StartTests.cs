/*
 * Boots the game in a fresh home folder and checks the English main menu with its first-run
 * prompt. It also checks the data tables: rows found by name and by index, and unknown ids or a
 * malformed row that are logged while the calls return null or carry on.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheMainMenuInEnglish()
    {
        // A fresh home folder means a first start, so the tutorial prompt shows over the menu.
        string output = Play.Boot("frames 120", "screen");
        Assert.DoesNotContain("[error]", output);
        Assert.Contains("[MenuUI] UI/MenuUI", output);
        Assert.Contains("mainButtons0/Label: Play", output);
        Assert.Contains("[SceneModeUI] UI/SceneModeUI", output);
        Assert.Contains("label: First time here? Play the tutorial first?", output);
        Assert.False(MyApp.instance.isPro);
        Assert.True(GameObject.Find("NetManager").activeSelf);
    }

    [Fact]
    public void DataTablesAnswerByNameAndIndex()
    {
        Play.Boot("frames 1");
        Database data = Database.instance;
        EntityData coin = data.getEntityData("coin");
        Assert.IsType<ItemData>(coin);
        // A row looked up by name and then by its own index gives back the same object.
        Assert.Same(coin, data.getEntityData(coin.index));
        Assert.Equal("prisoner_dash", data.heroDataContainer.getHeroData((int)Hero.Prisoner).spSkillName);
        SkillData dash = data.getSkillData("prisoner_dash");
        Assert.Same(dash, data.getSkillData(dash.index));
        Assert.NotNull(data.getBuffData(data.defaultLavaBuffID));
        Assert.Equal(data.defaultScrollID, data.getEntityData(data.defaultScrollID).kindID);
    }

    [Fact]
    public void UnknownIdsAndMalformedRowsAreLoggedNotThrown()
    {
        Play.Boot("frames 1");
        Database data = Database.instance;
        string log = Play.Capture(_ => {
            Assert.Null(data.getEntityData("noSuchThing"));
            Assert.Null(data.getBuffData("noSuchBuff"));
            // One malformed item row replaces the table and setup runs again inside the capture,
            // so the row's error lands in the log.
            data.itemDataTable = new TextAsset("item\t#\tbroken\tbroken\t\tnotAUsage\tTRUE\n");
            data.setup();
        });
        Assert.Contains("[error] 找不到EntityData:noSuchThing", log);
        Assert.Contains("[error] 找不到BuffData:noSuchBuff", log);
        Assert.Contains("[error] 讀取Item在第", log);
        // Setup does not stop at the bad row: the default scroll still reads as equipment
        // afterwards.
        Assert.NotNull(data.getEntityData<EquipData>(data.defaultScrollID));
    }
}
