using System.Linq;
using UnityEngine;
using Xunit;

// Monsters, robots and bosses.
public class MonsterTests
{
    static MyGame game { get { return MyApp.instance.myGame; } }

    /// <summary>
    /// Cancel answers no to the first-run prompt; the AI level picks the button by its number
    /// suffix. Returns once the battle round is under way.
    /// </summary>
    static void battle(int aiLevel = 0)
    {
        Play.Boot("frames 60", "click UI/WarningUI/cancelButton", "click UI/SceneModeUI/singleModeBtn",
            "click UI/SingleCharUI/aiLevelBtn" + aiLevel, "click UI/SingleCharUI/startBtn", "frames 60");
        Play.UntilBattle();
    }

    // Stands the hero on a clear spot beside the creature and hits it until it dies.
    static void kill(Creature monster)
    {
        // Capped at 40 tries, so a creature that cannot be killed fails the assert below instead
        // of hanging the test. The hero is placed again on each try because the creature may have
        // moved.
        for (int i = 0; i < 40 && !monster.isDead; i++) {
            game.player.transform.position = CombatTests.clearSpotBeside(monster.pos, game.player, monster);
            Play.Input("frames 2");
            // The click attacks toward the mouse, so it is aimed at the creature's screen position
            // first.
            UnityEngine.Input.SetMouse(Camera.main.WorldToScreenPoint(monster.transform.position));
            Play.Input("key Mouse0", "frames 20");
        }
        Assert.True(monster.isDead);
    }

    [Fact]
    public void KilledMonstersPayTheirRewards()
    {
        battle();
        CombatTests.holdRobots();
        Player p = game.player;
        // The other monsters leave, so that the hero's blows fall on this one alone.
        Jellyfish jelly = game.world.allEntList.OfType<Jellyfish>().First(j => j.kindID == "jellyFish");
        CombatTests.clearLevel(jelly);
        kill(jelly);
        Assert.Equal(1, p.playerResults.killJelly);
        Assert.True(p.hasBuff(Database.instance.defaultAttctkSoul) || p.hasBuff("level_attackSoulStack"));
        Jellyfish mouse = game.world.allEntList.OfType<Jellyfish>().FirstOrDefault(j => j.kindID.StartsWith("mouse"));
        // A mouse may not be in the level yet: this waits up to 60 rounds of 60 frames for one to
        // appear.
        for (int i = 0; i < 60 && mouse == null; i++) {
            Play.Input("frames 60");
            mouse = game.world.allEntList.OfType<Jellyfish>().FirstOrDefault(j => j.kindID.StartsWith("mouse"));
        }
        CombatTests.clearLevel(mouse);
        kill(mouse);
        // The jellyfish kill is checked through killJelly and the buff, so the mouse's award alone
        // must make up jellyMoney.
        Assert.Equal(mouse.awardMoneyByKill, p.playerResults.jellyMoney);
        Assert.True(p.playerResults.jellyMoney > 0);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void RobotsOnEachAiLevelWalkAndFight(int aiLevel)
    {
        battle(aiLevel);
        Player[] robots = game.playerInfos.Where(info => info.ent.isRobot).Select(info => info.ent).ToArray();
        Assert.All(robots, r => Assert.Equal(aiLevel, ((Robot)r).intelligence));
        Vector2[] from = robots.Select(r => r.pos).ToArray();
        int attacks = 0;
        foreach (Player r in robots) {
            // Counts every skill use by any robot, whatever its target.
            r.onUseSkill += request => attacks++;
        }
        // The robots pick their targets at random: the test waits until one has walked off and one has hurt a player or a
        // monster, for up to five minutes (a round's end files each robot's results and starts them anew).
        bool walked = false, fought = false;
        for (int i = 0; i < 300 && !(walked && fought); i++) {
            Play.Input("frames 60");
            // Walking means being more than 2 units from the robot's own starting position;
            // IndexOf pairs each robot with its entry in from.
            walked |= robots.Any(r => (r.pos - from[System.Array.IndexOf(robots, r)]).magnitude > 2);
            // `c &&` uses Unity's object truth test, so destroyed creatures are skipped. A
            // creature whose last attacker was a robot counts as fought even if the robot's own
            // results were reset.
            fought |= robots.Any(r => r.playerResults.damageValue > 0 || r.playerResults.killJelly > 0)
                || game.world.allEntList.OfType<Creature>().Any(c => c && !robots.Contains(c) && robots.Contains(c.lastAttacker));
        }
        Assert.True(walked);
        Assert.True(attacks > 0);
        Assert.True(fought);
    }

    // Each dragon on its level (picked as the debug panel's map window does): it casts, the robots wear it down; the
    // fire dragon dies by the hero's hand, the others leave when the round times out.
    [Theory]
    [InlineData(MapLevel.BOSS_GRASS, "bossWindDragon")]
    [InlineData(MapLevel.BOSS_ICE, "bossIceDragon")]
    [InlineData(MapLevel.BOSS_ROCK, "bossFireDragon")]
    public void EachDragonFightsUntilItDiesOrItsRoundTimesOut(int level, string dragon)
    {
        Play.Boot("frames 60", "click UI/WarningUI/cancelButton", "click UI/SceneModeUI/singleModeBtn", "click UI/SingleCharUI/startBtn", "frames 60");
        // Set before the battle starts, so this round loads the boss level instead of the usual
        // one.
        game.ruleModule.setNextMapLevel(level);
        Play.UntilBattle();
        // The boss level must hold exactly one boss.
        Boss boss = game.world.allEntList.OfType<Boss>().Single();
        Assert.Equal(dragon, boss.kindID);
        System.Collections.Generic.List<string> used = new System.Collections.Generic.List<string>();
        boss.onUseSkill += request => used.Add(request.skill.skillName);
        float hp = boss.hp;
        // The robots go for it at random: the test waits until it has cast and been hurt, for up to 150 s of the round's 180.
        string output = "";
        for (int i = 0; i < 150 && !(used.Count > 0 && boss.hp < hp); i++) {
            output += Play.Input("frames 60");
        }
        // "screen" prints the open UIs, so the boss bar appears in output.
        output += Play.Input("screen");
        Assert.NotEmpty(used);
        Assert.True(boss.hp < hp, hp + " -> " + boss.hp);
        Assert.Contains("[BossUI] UI/BossUI", output);
        if (level == MapLevel.BOSS_ROCK) {
            // The robots held, their shots and burns die out before the hero strikes.
            CombatTests.holdRobots();
            Play.Input("frames 240");
            // At 1 hp, a single blow from the hero finishes it.
            boss.hp = 1;
            kill(boss);
            // The round's results are filed as it ends.
            Assert.Equal(1, game.player.playerInfo.record.roundResults.Where(r => r != null).Sum(r => r.killBossCount));
            // Gives the round time to leave the battle state before the check below.
            Play.Input("frames 120");
        } else {
            // Nearly no time left: the round ends within the next frames, and the dragon must be
            // gone with it.
            game.ruleModule.timeCount = 0.01f;
            Play.Input("frames 120");
            Assert.True(boss.isDead);
        }
        Assert.NotEqual(RuleModule.ROUND_STATE_BATTLE, game.ruleModule.roundState);
        Assert.DoesNotContain("[error]", output);
    }
}
