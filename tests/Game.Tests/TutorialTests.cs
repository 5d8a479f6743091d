using System.Linq;
using UnityEngine;
using Xunit;

// The tutorial: the first-run prompt, the tutorial match with its tips and the altar, then the match against the
// computer.
public class TutorialTests
{
    static MyGame game { get { return MyApp.instance.myGame; } }

    static string str(string key) { return MyApp.instance.stringTable.get(key); }

    // Stands the player beside a target and clicks the main attack at it until it breaks.
    static void breakOpen(AssetsPoint target)
    {
        // One unit to the left of the target; the 20-click cap keeps an unbreakable target from
        // hanging the test.
        game.player.transform.position = target.transform.position - Vector3.right;
        Play.Input("frames 60");
        for (int i = 0; i < 20 && !target.isDead; i++) {
            UnityEngine.Input.SetMouse(Camera.main.WorldToScreenPoint(target.transform.position));
            Play.Input("key Mouse0", "frames 20");
        }
    }

    [Fact]
    public void TheTutorialIsWonAtTheAltarAndLeadsToTheMatchAgainstTheComputer()
    {
        // Confirm answers yes to the first-run prompt; the 300 frames give the tutorial match time
        // to load.
        string output = Play.Boot("frames 60", "click UI/WarningUI/confirmButton", "frames 300", "screen");
        Assert.Equal(GameMode.tutor, MyApp.instance.gameMode);
        Assert.Equal(28, game.ruleModule.levelData.index);
        Assert.Contains("tipMessage: " + str("str_tip_nootTeach"), output);
        CombatTests.holdRobots();
        // The first tip area holds the player with its tip until it is closed; the attack key hides its key tip.
        output = Play.Input("hold D", "frames 300", "release D", "screen");
        Assert.Contains("tipMessage: " + str("str_tip_attacking"), output);
        Assert.True(game.isLockControl);
        Play.Input("click UI/QuestTipUI/closeButton", "frames 30");
        Assert.False(game.isLockControl);
        TutorUI tutor = MyApp.instance.ui.getUI<TutorUI>();
        Assert.True(tutor.keyAttack.gameObject.activeSelf);
        Play.Input("key Mouse0", "frames 30");
        Assert.False(tutor.keyAttack.gameObject.activeSelf);
        // A fragment box breaks open; its hero fragment is picked up and the altar is held until it rises.
        Vector2 boxPos = game.mapLevel.getCodePosArr(game.ruleModule.levelData, 'e')[0];
        breakOpen(game.world.allEntList.OfType<StorageBox>().OrderBy(b => (b.pos - boxPos).sqrMagnitude).First());
        Play.Input("frames 60");
        StuffItem fragment = game.world.allEntList.OfType<StuffItem>().FirstOrDefault(s => s.itemInfo.kindID == "heroFragment");
        // The fragment may already have been picked up during the wait; only a fragment still
        // lying there needs the hero moved onto it.
        if (fragment) {
            game.player.transform.position = fragment.transform.position;
            Play.Input("frames 10");
        }
        Assert.Single(game.player.heroFragList);
        // Just below the altar, so F reaches it.
        game.player.transform.position = game.ruleModule.altar.transform.position + Vector3.down;
        output = Play.Input("frames 60", "key F", "frames 30", "screen");
        Assert.Contains("[AltarUI] UI/AltarUI", output);
        // The altar takes this long to rise and bring up the ending.
        output = Play.Input("frames 1600", "screen");
        Assert.Contains("t: " + string.Format(str("ui_endingCheck_enter_end"), "root"), output);
        output = Play.Input("click UI/EndingCheck/closeButton", "frames 120", "screen");
        Assert.Contains("label: " + str("ui_warning_askPlayWithComp"), output);
        Play.Input("click UI/WarningUI/confirmButton", "frames 300");
        Assert.Equal(GameMode.tutorSoloRobot, MyApp.instance.gameMode);
        Play.UntilBattle();
        Assert.Equal(90, game.ruleModule.roundTime);
    }

    [Fact]
    public void NoToTheFirstRunPromptIsRememberedAtTheNextStart()
    {
        // Restart keeps the same home folder, so the saved "no" is read at the next start.
        Play.Boot("frames 60", "click UI/WarningUI/cancelButton");
        string output = Play.Restart("frames 60", "screen");
        Assert.DoesNotContain(str("ui_warning_askTutor"), output);
        Assert.Contains("[MenuUI] UI/MenuUI", output);
    }
}
