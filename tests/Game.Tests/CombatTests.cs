using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// Fighting in a single-player match from the player's input: move, attack and cast, damage, death and revival, buffs.
public class CombatTests
{
    static MyGame game { get { return MyApp.instance.myGame; } }

    // Not an engineer: a blow wakes a held one (see holdRobots).
    static Player robot { get { return game.playerInfos.Select(p => p.ent).First(p => p.isRobot && !p.isDead && p.hero != Hero.Engineer); } }

    // Picks the hero on the single-player page as the player does and starts; the free heroes come from the free-hero URL.
    static string startMatch(Hero hero, string freeHeroes = null)
    {
        string output;
        // Without a free-hero list the game boots straight into the menu; otherwise a local server
        // has to answer the list first.
        if (freeHeroes == null) {
            output = Play.Boot("frames 60", "click UI/WarningUI/cancelButton");
        } else {
            using HttpListener server = Play.Listen(out string url);
            // The answer is armed before boot, so it is ready whenever the game asks.
            ManualResetEvent served = Play.Answer(server, freeHeroes);
            Play.Boot();
            // This is redirected before the frames that fetch the list run, so the game's request
            // reaches the local server.
            Play.PointUrl("http://127.0.0.1/freeHero.txt", url);
            output = Play.Input("frames 60", "click UI/WarningUI/cancelButton");
            Assert.True(served.WaitOne(5000));
            // The list arrives in the background, so this waits up to 100 frames for the chosen
            // hero to turn free.
            for (int i = 0; i < 100 && !MyApp.instance.versionCheck.isFreeHero[(int)hero]; i++) {
                Thread.Sleep(10);
                output += Play.Input("frames 1");
            }
        }
        // Slots are numbered from the hero's index plus one (compare HeroesTests.slot with its
        // extra slot).
        output += Play.Input("click UI/SceneModeUI/singleModeBtn", "frames 10",
            "click UI/HeroPickUI/heroSlotContainer/heroSlotPrefab(Clone)#" + ((int)hero + 1) + "/btn", "click UI/SingleCharUI/startBtn", "frames 60");
        // A locked hero is refused on the page, so this fails if the free list did not unlock the
        // pick.
        Assert.Equal(hero, game.player.hero);
        return output + Play.UntilBattle() + Play.Input("frames 60");
    }

    // The robots stand still, as the rules hold them in a drama, so that they neither dodge nor strike the hero down.
    internal static void holdRobots()
    {
        foreach (PlayerInfo info in game.playerInfos.Where(info => info.ent.isRobot)) {
            info.ent.isLockControl = true;
        }
        // A held engineer still lets off steam each second, which blunts the hero's main attack, until standing still it
        // falls asleep: it sleeps at once.
        foreach (PlayerInfo info in game.playerInfos.Where(info => info.ent.isRobot && info.ent.hero == Hero.Engineer)) {
            info.ent.addBuff(game.buffModule.createBuff("engineer_sleep"));
        }
    }

    // The monsters (but the one spared) and the boxes leave the level, so that none stands in the hero's way, pushes it
    // about or takes its blows.
    internal static void clearLevel(Jellyfish spared = null)
    {
        // && binds tighter than ||, so the spared jellyfish stays but every box goes. The list is
        // copied first, since destroying entities while enumerating allEntList could change it
        // under the loop.
        foreach (Entity ent in game.world.allEntList.Where(e => e is Jellyfish && e != spared || e is StorageBox).ToArray()) {
            ent.destroy();
        }
    }

    // A spot 1.2 from `at`, to its right, left, below or above, with no wall on it or halfway to it and no pad, box, monster
    // or robot near it but those named; the right if none is clear.
    internal static Vector2 clearSpotBeside(Vector2 at, params Entity[] those)
    {
        // For example, at (10, 5) the right spot is (11.2, 5) and the halfway tile checked is
        // (10.6, 5). A pad within 1 of the spot disqualifies it unless it is among those.
        return new[] { Vector2.right, -Vector2.right, Vector2.down, Vector2.up }.Select(side => at + side * 1.2f)
            .FirstOrDefault(spot => !Map.isWall(game.mapModule.getTile(spot)) && !Map.isWall(game.mapModule.getTile(at + (spot - at) / 2))
                && !game.world.allEntList.Any(e => e is AssetsPoint && !those.Contains(e) && (e.pos - spot).magnitude < 1),
                at + Vector2.right * 1.2f);
    }

    // Brings the robot to a clear spot beside the hero, aims at its body (drawn 0.4 above its feet) and presses the key.
    static string cast(Player target, string key, int frames = 40)
    {
        // The robot is moved on every press, since a blow may knock it away between presses.
        target.transform.position = clearSpotBeside(game.player.pos, game.player, target);
        Vector3 screen = Camera.main.WorldToScreenPoint(target.transform.position + new Vector3(0, 0.4f, 0));
        return Play.Input("mouse " + screen.x + " " + screen.y, "key " + key, "frames " + frames);
    }

    /// <summary>
    /// Built from every Hero value, so a newly added hero gets its own case.
    /// </summary>
    public static TheoryData<Hero> heroes = new TheoryData<Hero>(Enum.GetValues(typeof(Hero)).Cast<Hero>());

    [Theory]
    [MemberData(nameof(heroes))]
    public void EveryHeroPickedOnTheMenuHitsARobotAndCastsItsSpecialAndScroll(Hero hero)
    {
        // Marks heroes 0 to 11 free, as "0,1,2,...,11".
        string output = startMatch(hero, string.Join(",", Enumerable.Range(0, 12)));
        holdRobots();
        // The shots that the robots fired land first.
        Play.Input("frames 120");
        Player target = robot;
        System.Collections.Generic.List<string> used = new System.Collections.Generic.List<string>();
        game.player.onUseSkill += request => used.Add(request.skill.skillName);
        // A cast while the hero reels from a hit is dropped: the player presses again.
        bool hurt = false;
        for (int i = 0; i < 5 && !hurt; i++) {
            float hp = target.hp;
            output += cast(target, "Mouse0");
            // A hit counts only if the target's hp dropped during that press.
            hurt = target.hp < hp;
        }
        Assert.True(hurt, hero + " did not hurt " + target.hero);
        // The special may be dropped like the main attack, so it is pressed until it is recorded.
        for (int i = 0; i < 5 && !used.Contains(game.player.spSkill.skillName); i++) {
            output += cast(target, "Mouse1");
        }
        Assert.Contains(game.player.mainSkill.skillName, used);
        Assert.Contains(game.player.spSkill.skillName, used);
        output += cast(target, "Q") + Play.Input("frames 120", "world");
        Assert.DoesNotContain("[error]", output);
        // The world dump names the hero root and the robot by its user name.
        Assert.Contains("player root " + hero + " (", output);
        Assert.Contains("player " + target.playerInfo.userName + " " + target.hero + " (", output);
    }

    [Fact]
    public void EveryScrollInTheFirstScrollSlotIsCastWithItsKey()
    {
        string output = startMatch(Hero.Orc);
        Player p = game.player;
        holdRobots();
        System.Collections.Generic.List<string> used = new System.Collections.Generic.List<string>();
        p.onUseSkill += request => used.Add(request.skill.skillName);
        SkillDataGroup[] scrolls = Database.instance.skillDataContainer.list.Where(g => g.attackType == SkillAttackType.ScrollSkill).ToArray();
        // This guards against an empty list, which would let the loop below pass without casting
        // anything.
        Assert.Contains(scrolls, g => g.kindID == "common_iceLance");
        foreach (SkillDataGroup scroll in scrolls) {
            // Worn as the heroes' own scrolls are (HeroSubModule.setup).
            p.wear(game.itemModule.create(Database.instance.defaultScrollID, (short)scroll.dataArr[0].index), 0);
            // A cast while the hero reels from a hit is dropped: the player presses again.
            for (int i = 0; i < 20 && !used.Contains(scroll.kindID); i++) {
                // robot is looked up on every press, so a target that died is replaced by a living
                // one.
                output += cast(robot, "Q", 30);
            }
            Assert.Contains(scroll.kindID, used);
        }
        Assert.DoesNotContain("[error]", output);
    }

    [Fact]
    public void TheHeroWalksOnTheMoveKeysAndStandsWhileControlIsLocked()
    {
        // No hero is picked here, so the page's default one plays.
        Play.Boot("frames 60", "click UI/WarningUI/cancelButton", "click UI/SceneModeUI/singleModeBtn", "click UI/SingleCharUI/startBtn");
        // The market's lift takes the players on and locks their control until the round starts.
        for (int i = 0; i < 200 && !game.isLockControl; i++) {
            Play.Input("frames 10");
        }
        Assert.True(game.isLockControl);
        // The others crowding the lift may push the hero a little; walking would take it a whole step.
        Player p = game.player;
        Vector2 start = p.pos;
        Play.Input("hold A", "frames 30", "release A");
        // Only leftward drift is measured, and it must stay below 0.6.
        Assert.True(start.x - p.pos.x < 0.6f, start + " -> " + p.pos);
        Play.UntilBattle();
        Assert.False(game.isLockControl);
        // Monsters and boxes go, so nothing but a robot can block the walk.
        clearLevel();
        // A robot may stand in the way or knock the hero back: the player walks again.
        for (int i = 0; i < 3 && !(p.pos.x > start.x + 0.6f); i++) {
            start = p.pos;
            Play.Input("hold D", "frames 30", "release D");
        }
        Assert.True(p.pos.x > start.x + 0.6f, start + " -> " + p.pos);
        for (int i = 0; i < 3 && !(p.pos.x < start.x - 0.6f); i++) {
            start = p.pos;
            Play.Input("hold A", "frames 30", "release A");
        }
        Assert.True(p.pos.x < start.x - 0.6f, start + " -> " + p.pos);
    }

    [Fact]
    public void ASpecialIsRefusedInItsCooldownAndCostsSpOnce()
    {
        startMatch(Hero.Orc);
        holdRobots();
        Play.Input("frames 120");
        Player p = game.player, target = robot;
        int casts = 0;
        p.onUseSkill += request => casts += request.skill == p.spSkill ? 1 : 0;
        // A cast while the hero reels from a hit is dropped: the player presses again.
        float sp = p.sp;
        for (int i = 0; i < 5 && casts == 0; i++) {
            // sp is read before each try, so the difference covers only the cast that went
            // through.
            sp = p.sp;
            cast(target, "Mouse1", 30);
        }
        Assert.Equal(1, casts);
        // Precision 0 compares the values rounded to whole numbers: a cost of 20 against a drop of
        // 19.6 passes.
        Assert.Equal(p.spSkill.costs.Single().value, sp - p.sp, 0);
        Assert.True(p.cdModule.isInCDTime(p.spSkill));
        sp = p.sp;
        // Two frames later the special is still cooling down.
        cast(target, "Mouse1", 2);
        Assert.Equal(1, casts);
        // Regeneration may raise sp meanwhile; only a spend of a whole point or more fails this.
        Assert.True(sp - p.sp < 1, "spent " + (sp - p.sp));
    }

    [Fact]
    public void ARobotKilledByTheHeroIsAnnouncedAndRevivesProtectedForAWhile()
    {
        startMatch(Hero.Orc);
        holdRobots();
        Player p = game.player, target = robot;
        // The loop allows up to 100 blows of 20 frames each before giving up.
        for (int i = 0; i < 100 && !target.isDead; i++) {
            cast(target, "Mouse0", 20);
        }
        Assert.True(target.isDead);
        Assert.Same(p, target.lastAttacker);
        Assert.Equal(0, target.hp);
        Assert.True(p.playerResults.killCount >= 1);
        Assert.True(p.hasBuff(Database.instance.defaultAttctkSoul));
        Assert.True(p.playerResults.damageMoney > 0);
        string screen = Play.Input("screen");
        Assert.Contains("valueText: root defeated " + target.playerInfo.userName, screen);
        // The bar shows hp rounded and hpMax as it is.
        Assert.Contains("barPrefab(Clone)/hpBar/label: " + Mathf.RoundToInt(p.hp) + "/" + p.hpMax, screen);
        // The loop waits up to 60 times 30 frames for the revival.
        for (int i = 0; i < 60 && target.isDead; i++) {
            Play.Input("frames 30");
        }
        Assert.False(target.isDead);
        Assert.Equal(target.hpMax, target.hp);
        Assert.True(target.hasBuff("common_revivalTitanium"));
        // After these 150 frames the revival protection must be gone.
        Play.Input("frames 150");
        Assert.False(target.hasBuff("common_revivalTitanium"));
        // A kill earns the attack soul whoever makes it, not only the host's own hero.
        string soul = Database.instance.defaultAttctkSoul;
        Player victim = game.playerInfos.Select(info => info.ent).First(r => r.isRobot && !r.isDead && r != target);
        // The soul is removed first, so holding it afterwards proves it came from this kill.
        target.removeBuff(soul);
        // A damage of 10000 is meant to kill outright.
        victim.hurt(new AttackInfo { damage = 10000, owner = target, skill = Database.instance.getSkillData("prisoner_hit"), attackDir = Vector2.up });
        Assert.True(victim.isDead);
        Assert.True(target.hasBuff(soul));
    }

    [Fact]
    public void AStunHoldsTheHeroUntilItExpires()
    {
        startMatch(Hero.Prisoner);
        holdRobots();
        clearLevel();
        Player p = game.player;
        // The held robots stand clear of the hero's way, and the shots that they fired land first.
        foreach (PlayerInfo info in game.playerInfos.Where(info => info.ent.isRobot)) {
            // Every robot is moved 4 to the hero's left, away from the rightward walk.
            info.ent.transform.position = p.transform.position + new Vector3(-4, 0, 0);
        }
        Play.Input("frames 120");
        p.addBuff(game.buffModule.createBuff("common_stun"));
        Assert.True(p.buffSub.isStun);
        // A late blow may push the stunned hero a little; walking would take it a whole step.
        Vector2 start = p.pos;
        Play.Input("hold D", "frames 30");
        Assert.True(p.pos.x - start.x < 0.6f, start + " -> " + p.pos);
        // The stun must run out within these 70 frames in all.
        Play.Input("frames 40");
        Assert.False(p.hasBuff("common_stun"));
        Assert.False(p.buffSub.isStun);
        // A monster come since may stand in the way or push the hero back: it walks on.
        for (int i = 0; i < 3 && !(p.pos.x > start.x + 0.6f); i++) {
            start = p.pos;
            Play.Input("frames 30");
        }
        // D stays held from the stun onward, so the walk resumes on its own once the stun ends.
        Play.Input("release D");
        Assert.True(p.pos.x > start.x + 0.6f, start + " -> " + p.pos);
    }

    [Fact]
    public void AFreezeStopsTheHerosAnimationUntilItMelts()
    {
        startMatch(Hero.Prisoner);
        holdRobots();
        Player p = game.player;
        Animator anim = p.GetComponentInChildren<CharacterAnimAdapter>().GetComponentInChildren<Animator>();
        p.addBuff(game.buffModule.createBuff("common_freeze"));
        // The buff takes effect on the next frames, not at once.
        Play.Input("frames 2");
        Assert.True(p.buffSub.isFreeze);
        Assert.Equal(0, anim.speed);
        Play.Input("frames 100");
        Assert.False(p.hasBuff("common_freeze"));
        Assert.Equal(1, anim.speed);
    }
}
