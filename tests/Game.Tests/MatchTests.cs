/*
 * Plays single-player matches started from the menu with the default settings, and checks both the
 * game's state objects and the screen dumps that Play returns. until runs the game in 30-frame
 * steps while a condition is false and then asserts that it holds, so tests wait on round states
 * or scenes instead of fixed frame counts. resultLines and resultNames cut the last round-result
 * dump out of accumulated output and pull one label's value from each result row. Long matches are
 * shortened by raising the client's time scale, and rounds are ended at once by setting
 * ruleModule.timeCount.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// A single-player match in PlayScene: the start, the levels and the rounds.
public class MatchTests
{
    /// <summary>
    /// Read on every use, because the game object is gone once a match ends and a new one exists
    /// when the next match starts.
    /// </summary>
    static MyGame game { get { return MyApp.instance.myGame; } }

    // From the menu as the player starts it: Play, then the single-player start button.
    static string startMatch()
    {
        // Uses the default player count and AI level, which the first test expects to give four
        // players.
        return Play.Boot("frames 60", "click UI/SceneModeUI/singleModeBtn", "frames 10", "click UI/SingleCharUI/startBtn", "frames 60");
    }

    // Runs frames until the condition holds, at most limit frames; returns what was printed.
    static string until(Func<bool> done, int limit)
    {
        StringBuilder output = new StringBuilder();
        // Checks the condition before every 30-frame step and stops at the first step at or past
        // limit; for example, limit 1800 allows 60 steps.
        for (int i = 0; i < limit && !done(); i += 30) {
            output.Append(Play.Input("frames 30"));
        }
        // Fails with 'timed out' rather than letting the caller assert on a state that never came.
        Assert.True(done(), "timed out");
        return output.ToString();
    }

    // The round result's rows in the last screen, by the label that ends with the given name.
    static string[] resultLines(string output, string label)
    {
        // Starts at the last round-result dump; the cut ends at the next line beginning with '[',
        // the next UI section, and searching from 1 skips the section's own header.
        string result = output.Substring(output.LastIndexOf("[RoundResultUI]"));
        result = result.Substring(0, result.IndexOf("\n[", 1) + 1);
        // Keeps the slot rows that contain the label and returns the text after it, for example
        // '#1' from 'rankLabel: #1'.
        return result.Split('\n').Where(l => l.Contains("slotContainer/slotPrefab(Clone)/" + label)).Select(l => l.Substring(l.IndexOf(label) + label.Length)).ToArray();
    }

    static string[] resultNames(string output)
    {
        // Rebuilds the full row text so that it can be compared with rows built from playerInfos.
        return resultLines(output, "nameText: ").Select(n => "slotContainer/slotPrefab(Clone)/nameText: " + n).ToArray();
    }

    static bool inScene(string name)
    {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == name;
    }

    [Fact]
    public void SinglePlayerStartSpawnsTheHeroesAndShowsTheInGamePage()
    {
        string output = startMatch() + Play.Input("screen");
        Assert.DoesNotContain("[error]", output);
        Assert.True(inScene("PlayScene") && game);
        // Default single play: four players, only the first a human, each with a different hero.
        Assert.Equal(4, game.playerInfos.Length);
        Assert.Equal(1, game.humanPlayerCount);
        Assert.Same(game.playerInfos[0].ent, game.player);
        Assert.False(game.player.isRobot);
        Assert.All(game.playerInfos.Skip(1), info => Assert.True(info.ent.isRobot));
        Assert.Equal(4, game.playerInfos.Select(info => info.heroIndex).Distinct().Count());
        Assert.Equal(RuleModule.START_MONEY, game.player.money);
        Assert.Equal(RuleModule.ROUND_STATE_MARKET, game.ruleModule.roundState);
        Assert.Contains("[StatusInfoUI] UI/StatusInfoUI", output);
        Assert.Contains("[TimeOutUI] UI/TimeOutUI", output);
        // No menu appears after the last LoginBGUI dump, since the match page has replaced it.
        Assert.DoesNotContain("[MenuUI]", output.Substring(output.LastIndexOf("[LoginBGUI]") + 1));
    }

    [Fact]
    public void TheMarketLiftLeadsToABattleLevelWithThePlayersOnItsFloor()
    {
        string output = startMatch();
        // The market's lift is the entity registered as teleportDoorPos; no such entity remains
        // once the battle level has loaded.
        Lifts lift = game.world.getEntity("teleportDoorPos") as Lifts;
        Assert.NotNull(lift);
        output += until(() => game.ruleModule.roundState == RuleModule.ROUND_STATE_BATTLE, 1800);
        Assert.DoesNotContain("[error]", output);
        Assert.Contains(game.ruleModule.levelData.name, MapLevel.levelName);
        Assert.Equal(RuleModule.ROUND_TIME_LMITE, game.ruleModule.roundTime);
        foreach (PlayerInfo info in game.playerInfos) {
            // Every player must start on a floor tile, neither wall nor lava.
            ushort tile = game.mapModule.getTile(info.ent.pos);
            Assert.False(Map.isWall(tile) || Map.isLava(tile), info.ent.pos + " is on tile " + tile);
        }
        Assert.True(GameObject.Find("Wall").transform.childCount > 0);
        Assert.Empty(game.world.getEntitys("teleportDoorPos"));
    }

    [Fact]
    public void AWholeMatchOfRobotsPlaysThreeRoundsAndEndsAtTheMenu()
    {
        using System.Net.HttpListener server = Play.Listen(out string url);
        // The listener answers the match record request with an empty body and sets this event.
        System.Threading.ManualResetEvent recorded = Play.Answer(server, "");
        string output = startMatch();
        // The match record goes to versionData's analysis URL, here a listener on this machine.
        MyApp.instance.versionCheck.analysisURL = url;
        // Time scale 4 shortens the match, so the 6000- and 12000-frame limits below are enough.
        MyApp.instance.lobbyModule.myClientPlayer.setTimeScale(4);
        RuleModule rule = game.ruleModule;
        PlayerInfo[] infos = game.playerInfos;
        // Round index 1 back in the market means the first round's result has been given; 120 more
        // frames let the result page show.
        output += until(() => rule.roundIndex == 1 && rule.roundState == RuleModule.ROUND_STATE_MARKET, 6000) + Play.Input("frames 120", "screen");
        Assert.Contains("bigTitle: ", output);
        // With four players the last rank shown is #4.
        Assert.Contains("slotContainer/slotPrefab(Clone)/rankLabel: #4", output);
        // The sort buttons order the result by player or by rank.
        string[] byPlayer = game.playerInfos.Select(info => "slotContainer/slotPrefab(Clone)/nameText: " + info.userName).ToArray();
        Assert.Equal(byPlayer, resultNames(Play.Input("click UI/RoundResultUI/playerSortBtn", "frames 2", "screen")));
        Assert.Equal(new[] { "#1", "#2", "#3", "#4" }, resultLines(Play.Input("click UI/RoundResultUI/rankSortBtn", "frames 2", "screen"), "rankLabel: "));
        // The return to LobbyScene marks the end of the match.
        output += until(() => inScene("LobbyScene"), 12000);
        Assert.Equal(3, rule.roundCount);
        Assert.Equal(3, rule.allRankList.Count);
        Assert.Equal("lastRound", rule.levelDataList[2].rankType.ToString());
        // The final results count each round's earned and rank money once.
        foreach (PlayerInfo info in infos) {
            // Null round entries are skipped; each round's earned and rank money, summed once,
            // must equal the final earned money.
            Assert.Equal(info.record.roundResults.Where(r => r != null).Sum(r => r.earnedMoney + r.rankMoney), info.record.finalResults.earnedMoney);
        }
        // The game object has been destroyed with the match, so it converts to false.
        Assert.False(game);
        output += Play.Input("frames 60", "screen");
        Assert.Contains("[EndingCheck] UI/EndingCheck", output);
        Assert.DoesNotContain("[StatusInfoUI]", output.Substring(output.LastIndexOf("[EndingCheck]")));
        output += Play.Input("click UI/EndingCheck/closeButton", "frames 400", "click UI/FinalResultUI/exitButton", "frames 60", "screen");
        Assert.DoesNotContain("[error]", output);
        Assert.Contains("[MenuUI] UI/MenuUI", output.Substring(output.LastIndexOf("[LoginBGUI]")));
        Assert.True(recorded.WaitOne(5000));
        Assert.StartsWith("/4^root^", Uri.UnescapeDataString(Play.requested));
        // The match's experience and medals (those the human won, if any) are saved: the menu shows them after a restart.
        PlayerAccountModule account = MyApp.instance.playerAccount;
        // Taken before the restart; the same totals read back after it prove both were saved.
        int exp = account.playerExp, medals = account.medalCount.Sum();
        Assert.True(exp > 0, exp + " exp");
        Assert.Contains("playerExpBar/label: " + account.playerCurrExp + "/", output.Substring(output.LastIndexOf("[LoginBGUI]")));
        Play.Restart("frames 60");
        Assert.Equal(exp, MyApp.instance.playerAccount.playerExp);
        Assert.Equal(medals, MyApp.instance.playerAccount.medalCount.Sum());
    }

    [Fact]
    public void TheLiftWaitsForTheHumanAndATimedOutRoundHandsTheVictorTheRouteKey()
    {
        string output = startMatch();
        Lifts lift = game.world.getEntity("teleportDoorPos") as Lifts;
        // Six units below the lift is out of its range, so 900 frames later the round is still in
        // the market and the lift counts nobody.
        game.player.flyTo(lift.pos + new Vector2(0, -6));
        output += Play.Input("frames 900");
        Assert.Equal(RuleModule.ROUND_STATE_MARKET, game.ruleModule.roundState);
        Assert.Equal(0, lift.inRangePlayerSum);

        game.player.flyTo(lift.pos);
        output += until(() => game.ruleModule.roundState == RuleModule.ROUND_STATE_BATTLE, 1800);
        // Leaving almost no time ends the battle within two frames and starts the route stage.
        game.ruleModule.timeCount = 0.01f;
        output += Play.Input("frames 2");
        Assert.Equal(RuleModule.ROUND_STATE_ROUTE, game.ruleModule.roundState);
        Player victor = game.ruleModule.tempVictory;
        // The first-ranked player is the victor: the only one with the route_key buff and the only
        // one whose control is not locked.
        Assert.Same(game.ruleModule.rankList[0].ent, victor);
        Assert.All(game.playerInfos, info => Assert.Equal(info.ent == victor, info.ent.hasBuff("route_key")));
        Assert.All(game.playerInfos, info => Assert.Equal(info.ent != victor, info.ent.isLockControl));
        output += Play.Input("frames 400");
        // After 400 frames the route stage has placed three doors and three pads.
        Assert.Equal(3, game.world.getEntitys<Door>().Count);
        Assert.Equal(3, game.world.getEntitys<TeleportBackShop>().Count);
        Assert.DoesNotContain("[error]", output);
    }

    [Fact]
    public void LeavingMidMatchFromTheOptionsReturnsToTheMenuAndASecondMatchStarts()
    {
        string output = startMatch() + until(() => game.ruleModule.roundState == RuleModule.ROUND_STATE_BATTLE, 1800);
        output += Play.Input("click UI/InGameOptionUI/openButton", "click UI/InGameOptionUI/exitButton", "screen");
        Assert.Contains("label: Leave this match?", output);
        output += Play.Input("click UI/WarningUI/confirmButton", "frames 60", "screen");
        Assert.True(inScene("LobbyScene"));
        Assert.Contains("[SceneModeUI] UI/SceneModeUI", output.Substring(output.LastIndexOf("[LoginBGUI]")));
        output += Play.Input("click UI/SceneModeUI/singleModeBtn", "click UI/SingleCharUI/startBtn", "frames 60");
        Assert.True(inScene("PlayScene") && game);
        // Four player entities, not eight, so the first match's players were removed when it was
        // left.
        Assert.Equal(4, game.world.getEntitys<Player>().Count);
        Assert.DoesNotContain("[error]", output);
    }
}
