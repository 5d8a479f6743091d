/*
 * Each test boots the game through Play's scripted input and reads back what shows on the screen,
 * what goes to the log and what lands in game state. The console opens with Control held while F1
 * is pressed, runs one typed command by name, and closes again. Ctrl hotkeys only work after the
 * keyDebug command. The control panel outlives a restart. The export writes its tables relative to
 * the working directory. A logged error is sent to a local HTTP listener that Play points the
 * error URL at.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

// The debug console, its hotkeys and control panel on the immediate-mode GUI, and the data export.
public class DebugTests
{
    static MyGame game { get { return MyApp.instance.myGame; } }

    /// <summary>
    /// Control is released after F1 so that the keys and text that follow go without it; the hotkey
    /// test holds it again only around its hotkeys.
    /// </summary>
    const string console = "hold LeftControl", f1 = "key F1", noControl = "release LeftControl";

    /// <summary>
    /// Takes single mode with the hero the page already shows, then waits for the battle and 60
    /// frames more.
    /// </summary>
    static string startMatch()
    {
        string output = Play.Boot("frames 60", "click UI/WarningUI/cancelButton", "click UI/SceneModeUI/singleModeBtn", "click UI/SingleCharUI/startBtn", "frames 60");
        return output + Play.UntilBattle() + Play.Input("frames 60");
    }

    [Fact]
    public void ConsoleCommandsRunByNameWithTheirArgumentsAndKeepAHistory()
    {
        startMatch();
        // The empty brackets hold the command being typed, so they are gone once a command has run
        // and the console has closed.
        Assert.Contains("[GUI] [] | v1.0.0", Play.Input(console, f1, noControl, "screen"));
        Play.Input("type GUI setMoney 999");
        Assert.Equal(999, game.player.money);
        Assert.DoesNotContain("[]", Play.Input("screen"));
        // The console is opened again before each command because it closes after running one.
        string log = Play.Input(console, f1, noControl, "type GUI noSuchCommand", console, f1, noControl, "type GUI setMoney x");
        Assert.Contains("[log] 找不到指令noSuchCommand！", log);
        Assert.Contains("[error] 指令setMoney參數x無法轉成int", log);
        // A command whose argument fails to parse leaves the money as the last good command set
        // it.
        Assert.Equal(999, game.player.money);
        // The history is setMoney 999, noSuchCommand, setMoney x, newest last. The first UpArrow
        // gives setMoney x and the second gives noSuchCommand. A DownArrow then steps forward to
        // setMoney x.
        Assert.Contains("[GUI] [noSuchCommand]", Play.Input(console, f1, noControl, "key UpArrow", "key UpArrow", "screen"));
        Assert.Contains("[GUI] [setMoney x]", Play.Input("key DownArrow", "screen"));
        Play.Input("type GUI killSelf", "frames 2");
        Assert.True(game.player.isDead);
    }

    [Fact]
    public void WithKeyDebugOnCtrlHotkeysRunTheirCommands()
    {
        startMatch();
        CombatTests.holdRobots();
        CombatTests.clearLevel();
        // The shots that the robots fired land first.
        Play.Input("frames 120");
        float hp = game.player.hp;
        // Before keyDebug, Ctrl+V must leave the hp as it was.
        Play.Input(console, "key V", noControl);
        // A hurt hero's hp creeps back meanwhile; the debug hit takes 1.
        Assert.True(game.player.hp > hp - 0.5f, hp + " -> " + game.player.hp);
        // keyDebug switches the hotkeys on, and Keypad2 sets the attack delay to 0.2. Keypad0 sets
        // it back to 0 before V deals the debug hit.
        Play.Input(console, f1, noControl, "type GUI keyDebug", console, "key Keypad2");
        Assert.Equal(0.2f, DebugModule.delayAttackTime);
        Play.Input("key Keypad0", "key V", noControl, "frames 2");
        Assert.Equal(0f, DebugModule.delayAttackTime);
        Assert.True(game.player.hp < hp, hp + " -> " + game.player.hp);
    }

    [Fact]
    public void TheControlPanelIsKeptAndItsButtonsRelabelTheMenuAndGiveItems()
    {
        // showControlPanel is typed before the restart, so finding the window afterwards shows
        // that the setting is kept.
        Play.Boot("frames 60", "click UI/WarningUI/cancelButton", console, f1, noControl, "type GUI showControlPanel");
        // The 繁 button relabels the menu in Chinese and the 英 button relabels it in English.
        string output = Play.Restart("frames 60", "click GUI/繁", "frames 2", "screen");
        Assert.Contains("[GUI] window 控制台 | <▲> | 角色 |", output);
        Assert.Contains("mainButtons0/Label: 開始遊戲", output);
        Assert.Contains("mainButtons0/Label: Play", Play.Input("click GUI/英", "frames 2", "screen"));
        output = Play.Input("click UI/MenuUI/mainButtons0", "click UI/SceneModeUI/singleModeBtn", "click UI/SingleCharUI/startBtn",
            "frames 60", "click GUI/全道具", "click GUI/cheese", "click GUI/equip_iceBoot", "frames 2");
        Assert.Equal("cheese", game.player.storage.slots[0].item.kindID);
        Assert.NotNull(game.player.equipBody.getEquip("equip_iceBoot"));
        Assert.DoesNotContain("[error]", output);
    }

    [Fact]
    public void ExportWritesTheLoadedTablesAsTheEditorWould()
    {
        // A fresh directory for each run keeps earlier exports from satisfying the checks.
        string dir = Path.Combine(Path.GetTempPath(), "game-export-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string cwd = Directory.GetCurrentDirectory();
        try {
            // The export writes relative to the working directory. That directory is process-wide,
            // so the finally block restores it even if the boot throws.
            Directory.SetCurrentDirectory(dir);
            Play.Boot("frames 10", "export");
        } finally {
            Directory.SetCurrentDirectory(cwd);
        }
        string[] files = { "BuffDataContainer", "SkillDataContainer", "EquipDataTable", "ItemDataTable", "HeroDataTable" };
        Assert.All(files, f => Assert.True(File.Exists(Path.Combine(dir, "Assets", "Resource", f + ".txt")), f));
        // The tables are read as UTF-16 (Encoding.Unicode). Hero rows start with "hero" and carry
        // the name in the second column, in the order of the Hero enum.
        string heroes = File.ReadAllText(Path.Combine(dir, "Assets", "Resource", "HeroDataTable.txt"), System.Text.Encoding.Unicode);
        Assert.Equal(Enum.GetNames(typeof(Hero)), heroes.Split('\n').Where(l => l.StartsWith("hero\t")).Select(l => l.Split('\t')[1].Trim()));
        string items = File.ReadAllText(Path.Combine(dir, "Assets", "Resource", "ItemDataTable.txt"), System.Text.Encoding.Unicode);
        // Item rows carry the kindID in the third column, in the order of itemDataList.
        Assert.Equal(Database.instance.entityDataContainer.itemDataList.Select(d => d.kindID), items.Split('\n').Where(l => l.StartsWith("item\t")).Select(l => l.Split('\t')[2]));
    }

    [Fact]
    public void AnErrorInTheLogIsReportedOnceToTheErrorUrl()
    {
        using HttpListener server = Play.Listen(out string url);
        // The listener answers the next request with an empty body; PointUrl sends the game's
        // error reports to it.
        ManualResetEvent served = Play.Answer(server, "");
        Play.Boot();
        Play.PointUrl("http://127.0.0.1/error", url);
        Play.Input("frames 60", "click UI/WarningUI/cancelButton", console, f1, noControl, "type GUI setMoney x");
        Assert.True(served.WaitOne(5000));
        // The report carries the user name and the logged error text, URL-encoded in the request.
        Assert.Contains("root^s_C^n指令setMoney參數x無法轉成int", Uri.UnescapeDataString(Play.requested));
        // The same error is logged again, but no request arrives within a second, so it is
        // reported only once.
        served = Play.Answer(server, "");
        Play.Input(console, f1, noControl, "type GUI setMoney x");
        Assert.False(served.WaitOne(1000));
    }
}
