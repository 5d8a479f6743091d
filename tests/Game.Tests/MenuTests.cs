/*
 * Boots the game to its main menu and checks the menu pages, settings and saved data through
 * screen dumps and the UI objects themselves. Settings that must persist are checked across
 * Play.Restart, which starts the game again so it reads back what the previous run saved. Tests
 * that change environment variables reset them in finally blocks before asserting anything. The
 * free-hero test serves its list from a local HTTP listener that Play sets up, and points the
 * game's request at it before the menu starts.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

// The main menu and the settings: pages, quit, language, options, key bindings, profile, cloud save, version data.
public class MenuTests
{
    /// <summary>
    /// start waits for loading, and noTutor cancels the warning dialog shown at the first menu.
    /// </summary>
    const string start = "frames 120", noTutor = "click UI/WarningUI/cancelButton";

    static T ui<T>() where T : UIBase { return MyApp.instance.ui.getUI<T>(); }

    [Fact]
    public void MainButtonsAndTabsShowOnePageAndQuitAsksFirst()
    {
        // Each main button shows its own page and hides the page shown before it.
        string output = Play.Boot(start, noTutor, "click UI/MenuUI/mainButtons2", "screen");
        Assert.Contains("[HeroUI] UI/HeroUI", output);
        Assert.DoesNotContain("[SceneModeUI]", output);
        output = Play.Input("click UI/MenuUI/mainButtons3", "click UI/MenuUI/collectButtonArr2", "screen");
        Assert.Contains("[MedalCollectUI] UI/MedalCollectUI", output);
        Assert.Contains("collectButtonArr0/Label: Items", output);
        Assert.DoesNotContain("[HeroUI]", output);
        output = Play.Input("click UI/MenuUI/mainButtons4", "click UI/MenuUI/optionButtonArr2", "screen");
        Assert.Contains("[OptionUI] UI/OptionUI", output);
        Assert.DoesNotContain("[KeySetUI]", output);
        output = Play.Input("click UI/MenuUI/mainButtons0", "click UI/SceneModeUI/singleModeBtn", "screen");
        Assert.Contains("[SingleCharUI] UI/SingleCharUI", output);
        Assert.Contains("returnButton/Label: Back", output);
        output = Play.Input("click UI/MenuUI/returnButton", "screen");
        Assert.Contains("[SceneModeUI] UI/SceneModeUI", output);
        Assert.DoesNotContain("[SingleCharUI]", output);
        // Quit asks first: cancelling closes the warning without quitting, while confirming sets
        // HostApp.quit and shows the quit mask at alpha 0.6.
        Assert.Contains("Quit the game?", Play.Input("click UI/MenuUI/mainButtons5", "screen"));
        Assert.DoesNotContain("[WarningUI]", Play.Input("click UI/WarningUI/cancelButton", "screen"));
        Assert.False(HostApp.quit);
        output += Play.Input("click UI/MenuUI/mainButtons5", "click UI/WarningUI/confirmButton");
        Assert.True(HostApp.quit);
        Assert.Equal(0.6f, MyApp.instance.ui.quitGameMask.alpha);
        Assert.DoesNotContain("[error]", output);
    }

    [Fact]
    public void LanguageComesFromSteamAndTheDebugPanelsCall()
    {
        // The language reported by Steam is replaced for this boot only; finally restores it even
        // if the boot throws.
        Environment.SetEnvironmentVariable("STEAM_LANGUAGE", "tchinese");
        string output;
        try {
            output = Play.Boot(start, noTutor, "click UI/MenuUI/mainButtons4", "screen");
        } finally {
            Environment.SetEnvironmentVariable("STEAM_LANGUAGE", null);
        }
        Assert.Contains("mainButtons0/Label: 開始遊戲", output);
        Assert.Contains("basicKeyGrid/OCKeySet0/label: 向上移動", output);
        Assert.True(ui<MenuUI>().titleImg[0].gameObject.activeSelf);
        // The control panel's 英 button (IMGUI, never pressed here) calls this.
        output = Play.Capture(_ => MyApp.instance.setStringTable("english")) + Play.Input("screen");
        Assert.Contains("mainButtons0/Label: Play", output);
        Assert.Contains("optionButtonArr1/Label: Controls", output);
        Assert.Contains("basicKeyGrid/OCKeySet0/label: Move up", output);
        Assert.False(ui<MenuUI>().titleImg[0].gameObject.activeSelf);
        // An unknown language logs an error and leaves the English labels in place.
        output = Play.Capture(_ => MyApp.instance.setStringTable("french")) + Play.Input("screen");
        Assert.Contains("[error] wrong language : french", output);
        Assert.Contains("mainButtons0/Label: Play", output);
    }

    [Fact]
    public void OptionsApplyAndVolumesAreReadBackAtTheNextStart()
    {
        // Sets the screen size, full screen and both volumes, then clicks another tab.
        string output = Play.Boot(start, noTutor, "click UI/MenuUI/mainButtons4", "click UI/MenuUI/optionButtonArr2",
            "type UI/OptionUI/screenSizeList 1600 x 900", "click UI/OptionUI/fullScreenBtn",
            "type UI/OptionUI/musicSlider 0.25", "type UI/OptionUI/soundSlider 0.5", "click UI/MenuUI/optionButtonArr1", "frames 1");
        Assert.Equal(new[] { 1600, 900 }, new[] { Screen.width, Screen.height });
        Assert.True(Screen.fullScreen);
        // After the restart, the saved size, music volume, sound slider and full-screen toggle are
        // all read back.
        output += Play.Restart(start, noTutor, "click UI/MenuUI/mainButtons4", "click UI/MenuUI/optionButtonArr2", "screen");
        Assert.Contains("screenSizeList/Label: 1600 x 900", output);
        Assert.Equal(0.25f, MyApp.instance.soundMod.musicVolume);
        Assert.Equal(0.5f, ui<OptionUI>().soundSlider.sliderValue);
        Assert.True(ui<OptionUI>().fullScreenBtn.isOn);
        Assert.DoesNotContain("[error]", output);
    }

    [Fact]
    public void KeyBindingsAreSavedShowDuplicatesInRedAndReset()
    {
        const string slot = "click UI/KeySetUI/basicKeyGrid/OCKeySet";
        // Binds slot 6 to T, starts binding slot 7 but escapes, then binds slot 7 to T as well, so
        // two slots hold the same key.
        string output = Play.Boot(start, noTutor, "click UI/MenuUI/mainButtons4", slot + "6/button", "screen", "frames 5", "key T",
            slot + "7/button", "frames 5", "key Escape", slot + "7/button", "frames 5", "key T", "screen");
        Assert.Contains("label: Press a key for [Scroll 1]", output);
        Assert.Contains("OCKeySet6/keyLabel: T", output);
        Assert.Contains("OCKeySet7/keyLabel: T", output);
        UILabel[] keys = ui<KeySetUI>().GetComponentsInChildren<OCKeySet>().Select(k => k.keyLabel).ToArray();
        // Only the two duplicate slots, 6 and 7, have red key labels.
        Assert.Equal(new[] { 6, 7 }, Enumerable.Range(0, keys.Length).Where(i => keys[i].color == Color.red));
        Play.Restart(start, noTutor);
        // The binding survives the restart: scroll1 is still T.
        Assert.Equal(KeyCode.T, MyApp.instance.input.rebindKeys.Find(k => k.inputName == "scroll1").input);
        output += Play.Input("click UI/MenuUI/mainButtons4", "click UI/KeySetUI/resetBtn", "screen");
        Assert.Contains("OCKeySet6/keyLabel: Q", output.Split("[KeySetUI]").Last());
        // After the reset no key label is red.
        Assert.DoesNotContain(ui<KeySetUI>().GetComponentsInChildren<OCKeySet>(), k => k.keyLabel.color == Color.red);
        Assert.Equal(KeyCode.E, (KeyCode)PlayerPrefs.GetInt("rebind_scroll1"));
        Assert.DoesNotContain("[error]", output);
    }

    [Fact]
    public void ProfileShowsLevelAndMedalsAndTheNameChangesButNotToEmpty()
    {
        Play.Boot(start, noTutor);
        // 150 exp is expected to show as lv.1 with 50 in the bar, and a killStealer count of 3 as
        // x3 on the medal page.
        MyApp.instance.saveModule.write("playerExp", 150);
        MyApp.instance.saveModule.write("killStealer_count", 3);
        // The values are written before Restart, so the next run starts with them.
        string output = Play.Input("frames 1") + Play.Restart(start, "screen", "click UI/MenuUI/mainButtons3", "click UI/MenuUI/collectButtonArr2", "screen");
        Assert.Contains("usernameText: " + Environment.UserName, output);
        Assert.Contains("playerLevelLabel: lv.1", output);
        Assert.Contains("playerExpBar/label: 50/", output);
        Assert.Contains("label: x3", output);
        output = Play.Input("click UI/MenuUI/changeNameButton", "screen", "type UI/WarningUI/inputField Rook", "screen");
        Assert.Contains("label: Enter your name", output);
        Assert.Contains("usernameText: Rook", output);
        // A name of only spaces is refused: the old name stays, the dialog closes, and the saved
        // userName is still Rook.
        output = Play.Input("click UI/MenuUI/changeNameButton", "type UI/WarningUI/inputField   ", "frames 30", "screen");
        Assert.Contains("usernameText: Rook", output);
        Assert.DoesNotContain("[WarningUI]", output);
        Assert.Equal("Rook", MyApp.instance.saveModule.read<string>("userName"));
    }

    [Fact]
    public void CloudSaveIsKeyValueLinesThatSurviveARestart()
    {
        Play.Boot(start);
        SaveModule save = MyApp.instance.saveModule;
        // The Vector3 write is rejected with a logged error, while the other writes are kept.
        string log = Play.Capture(_ => {
            save.write("lobby_roomName", "den");
            save.write("singleAILevel", 1);
            save.write("musicVolume", 0.5f);
            save.write("pos", Vector3.one);
            save.writeLocal("showAllItem", true);
        }) + Play.Input("frames 1");
        Assert.Contains("[error] UnityEngine.Vector3不是能儲存的類別", log);
        // Single makes sure exactly one cloud.dat exists under this test's HOME.
        string cloud = Directory.GetFiles(Environment.GetEnvironmentVariable("HOME"), "cloud.dat", SearchOption.AllDirectories).Single();
        // Entries are saved as key:value lines, in the order written.
        Assert.Contains("lobby_roomName:den\nsingleAILevel:1\nmusicVolume:0.5\n", File.ReadAllText(cloud));
        // A line without a colon is reported at the next start, and the other entries still load.
        File.AppendAllText(cloud, "broken line\n");
        log = Play.Restart(start);
        Assert.Contains("[error] readFromCloud error : broken line", log);
        Assert.Equal("den", save.read<string>("lobby_roomName"));
        Assert.Equal(1, MyApp.instance.saveModule.read("singleAILevel", 0));
        Assert.Equal(0.5f, MyApp.instance.saveModule.read("musicVolume", 1f));
        Assert.True(MyApp.instance.saveModule.readLocal("showAllItem", false));
        // A key that was never written returns the default passed in.
        Assert.Equal(7, MyApp.instance.saveModule.readLocal("noSuchKey", 7));
    }

    [Fact]
    public void FreeHeroesComeFromTheListAtFreeHeroUrlOrStayTheDefault()
    {
        using HttpListener server = Play.Listen(out string url);
        // The answer '2' marks hero 2 as free; an answer that is not a list of numbers leaves the
        // four default free heroes.
        string[] answers = { "2", "x,y" };
        foreach (string answer in answers) {
            ManualResetEvent served = Play.Answer(server, answer);
            // Boots with no input first, so the free-hero URL points at the listener before the
            // menu starts.
            Play.Boot();
            Play.PointUrl("http://127.0.0.1/freeHero.txt", url);
            Play.Input(start, noTutor);
            Assert.True(served.WaitOne(5000));
            // Twenty 10 ms pauses, each followed by a frame, give the response time to arrive and
            // be applied.
            for (int i = 0; i < 20; i++) {
                Thread.Sleep(10);
                Play.Input("frames 1");
            }
            Play.Input("click UI/MenuUI/mainButtons2", "frames 2");
            HeroSlot[] slots = ui<HeroPickUI>().GetComponentsInChildren<HeroSlot>();
            int[] shown = slots.Where(s => s.freeIcon.activeSelf).Select(s => s.heroData.index).ToArray();
            Assert.Equal(answer == "2" ? new[] { 2 } : new[] { 0, 1, 2, 3 }, shown);
            Assert.Equal("1.0.0", MyApp.instance.gameVersion);
        }
    }
}
