using System.Linq;
using UnityEngine;
using Xunit;

// The level objects: the well, bushes, rock statues, teleport pads and rising lava, as their levels place them.
public class LevelTests
{
    static MyGame game { get { return MyApp.instance.myGame; } }

    // A single-player match whose first battle round is on that level (as the debug panel's map window picks it),
    // with the robots held still out of the way and no monsters or boxes.
    static void battleOn(int level)
    {
        Play.Boot("frames 60", "click UI/WarningUI/cancelButton", "click UI/SceneModeUI/singleModeBtn", "click UI/SingleCharUI/startBtn", "frames 60");
        // The level is set before the battle starts, so the first round uses it.
        game.ruleModule.setNextMapLevel(level);
        Play.UntilBattle();
        // The round begins once the level's drama is over.
        for (int n = 0; n < 60 && game.ruleModule.stopDamage; n++) {
            Play.Input("frames 10");
        }
        CombatTests.holdRobots();
        CombatTests.clearLevel();
        int i = 0;
        foreach (PlayerInfo info in game.playerInfos.Where(info => info.ent.isRobot)) {
            // The robots line up along y 45.5 at x 31, 36, 41 and so on, away from the spots the
            // tests stand on.
            info.ent.transform.position = new Vector3(31 + 5 * i++, 45.5f, 0);
        }
        // The shots that the robots fired land first.
        Play.Input("frames 120");
    }

    static void standAt(float x, float y, int frames = 30)
    {
        game.player.transform.position = new Vector3(x, y, 0);
        Play.Input("frames " + frames);
    }

    // Steps onto a pad (from the middle of the level, again if a knock kept the hero off it) until it is sent on.
    static void stepOnto(float x, float y)
    {
        // The condition reads (i < 3 && still on the pad) || i == 0: the first pass always runs,
        // and up to two more follow while the hero has not been sent away. Stepping to the middle
        // first makes each arrival on the pad count anew.
        for (int i = 0; i < 3 && (game.player.pos - new Vector2(x, y)).magnitude < 0.5f || i == 0; i++) {
            standAt(38, 38);
            standAt(x, y);
        }
    }

    [Fact]
    public void TheWellHealsThoseInsideItAndABushHidesThem()
    {
        battleOn(MapLevel.N_FOREST);
        Player p = game.player;
        // The hero is hurt first, so the well has something to heal.
        p.hurt(new AttackInfo { damage = 50, skill = Database.instance.getSkillData("prisoner_hit"), attackDir = Vector2.up });
        Play.Input("frames 60");
        float hp = p.hp;
        standAt(38, 39.2f, 120);
        Assert.True(p.hasBuff("waterWell_recover"), p.pos + " " + string.Join(",", p.buffSub.buffList.Select(b => b.name)));
        // Over 120 frames in the well, at least 5 hp must come back.
        Assert.True(p.hp >= hp + 5, hp + " -> " + p.hp);
        standAt(38, 44);
        Assert.DoesNotContain("waterWell_recover", p.buffSub.buffList.Select(b => b.name));

        battleOn(MapLevel.N_DENSE_FOREST_LEVEL);
        standAt(33, 33);
        Assert.False(game.player.isVisible);
        standAt(38, 38);
        Assert.True(game.player.isVisible);
    }

    [Fact]
    public void TeleportPadsCycleOrLeadOneWay()
    {
        battleOn(MapLevel.N_TELEPORT_FOREST_LEVEL);
        stepOnto(33, 33);
        // Forest pads form a cycle: (33,33) leads to (43,33), and (38,43) leads back to (33,33).
        Assert.True((game.player.pos - new Vector2(43, 33)).magnitude < 0.5f, game.player.pos.ToString());
        stepOnto(38, 43);
        Assert.True((game.player.pos - new Vector2(33, 33)).magnitude < 0.5f, game.player.pos.ToString());

        battleOn(MapLevel.N_TELEPORT_ROCK_LEVEL);
        stepOnto(33, 33);
        Assert.True((game.player.pos - new Vector2(43, 43)).magnitude < 0.5f, game.player.pos.ToString());
        // The receiving pad leads nowhere.
        standAt(38, 38);
        standAt(43, 43);
        Assert.True((game.player.pos - new Vector2(43, 43)).magnitude < 0.5f, game.player.pos.ToString());
    }

    [Fact]
    public void ARockStatueIsPushedOneTileByAHitAndTheLavaRises()
    {
        battleOn(MapLevel.N_BOMBMAN_ROCK_LEVEL);
        // The statue nearest (35,35) is chosen.
        RockStatue statue = game.world.allEntList.OfType<RockStatue>().OrderBy(r => (r.pos - new Vector2(35, 35)).sqrMagnitude).First();
        Vector2 from = statue.pos;
        // The hero stands one tile to the statue's left, so its blow pushes the statue to the
        // right.
        standAt(from.x - 1, from.y, 60);
        UnityEngine.Input.SetMouse(Camera.main.WorldToScreenPoint(statue.transform.position));
        Play.Input("key Mouse0", "frames 90");
        Assert.Equal(from + Vector2.right, statue.pos);

        battleOn(MapLevel.N_LAVA_RIVER_RECT);
        // The lava rises from the edges through the round: after a minute it has reached the tile beside the wall.
        standAt(38, 38, 3600);
        standAt(27, 38, 60);
        Assert.Contains(Database.instance.defaultLavaBuffID, game.player.buffSub.buffList.Select(b => b.name));
    }

    [Fact]
    public void TheFinalRoundIsWonAtTheAltarWhichResetsWhenItsChampionLeaves()
    {
        Play.Boot("frames 60", "click UI/WarningUI/cancelButton", "click UI/SceneModeUI/singleModeBtn", "click UI/SingleCharUI/startBtn", "frames 60");
        // The game runs four times as fast, to reach the last round sooner.
        MyApp.instance.lobbyModule.myClientPlayer.setTimeScale(4);
        RuleModule rule = game.ruleModule;
        for (int i = 0; i < 3000 && !rule.isLastRound(); i++) {
            Play.Input("frames 30");
        }
        // The robots are held as soon as the final round hands out the fragments, before they knock the hero's loose.
        Player p = game.player;
        // Stepping 2 frames at a time catches the moment the fragments are handed out.
        for (int i = 0; i < 3000 && !(rule.roundState == RuleModule.ROUND_STATE_BATTLE && p.heroFragList.Count > 0); i++) {
            Play.Input("frames 2");
        }
        CombatTests.holdRobots();
        Play.Input("frames 30");
        // A hit before that may have knocked it loose: the hero picks it up again.
        StuffItem loose = game.world.allEntList.OfType<StuffItem>().FirstOrDefault(s => s.itemInfo.kindID == "heroFragment");
        // Unity's bool conversion treats a null or destroyed fragment as false.
        if (p.heroFragList.Count == 0 && loose) {
            standAt(loose.pos.x, loose.pos.y);
        }
        Assert.True(p.heroFragList.Count == 1, "state " + rule.roundState + " round " + rule.roundIndex + " loose " + (loose ? loose.pos.ToString() : "none") + " frags " + string.Join(",", game.playerInfos.Select(i => i.ent.heroFragList.Count)) + " hp " + p.hp + " dead " + p.isDead);
        Vector3 altar = rule.altar.transform.position;
        // The hero stands one tile below the altar, where F claims it.
        standAt(altar.x, altar.y - 1);
        Play.Input("key F", "frames 30");
        Assert.Equal(Altar.STATE_ARISING, rule.altarState);
        // Its champion steps out: the altar resets and the fragment drops.
        standAt(altar.x, altar.y - 6);
        Assert.Equal(Altar.STATE_RESETING, rule.altarState);
        Assert.Empty(p.heroFragList);
        for (int i = 0; i < 5 && p.heroFragList.Count == 0; i++) {
            StuffItem fragment = game.world.allEntList.OfType<StuffItem>().First(s => s.itemInfo.kindID == "heroFragment");
            standAt(fragment.pos.x, fragment.pos.y);
        }
        Assert.Single(p.heroFragList);
        for (int i = 0; i < 3 && !game.medalModule.hasEscaper; i++) {
            // A monster's knock may push the champion out before it rises: it takes its fragment back and tries again.
            StuffItem again = game.world.allEntList.OfType<StuffItem>().FirstOrDefault(s => s.itemInfo.kindID == "heroFragment");
            if (p.heroFragList.Count == 0 && again) {
                standAt(again.pos.x, again.pos.y);
            }
            standAt(altar.x, altar.y - 1);
            // Rising takes a while, so 330 frames pass before the escape is checked.
            Play.Input("key F", "frames 330");
        }
        Assert.True(game.medalModule.hasEscaper);
        // escaper holds a player index.
        Assert.Equal(p.playerIndex, game.medalModule.escaper);
    }

    // The route key holder takes the route through a door (its teleport area leads to the forest) or onto a pad
    // (which picks its own element).
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheRouteKeyHolderPicksTheNextElementAtADoorOrAPad(bool byDoor)
    {
        Play.Boot("frames 60", "click UI/WarningUI/cancelButton", "click UI/SceneModeUI/singleModeBtn", "click UI/SingleCharUI/startBtn", "frames 60");
        Play.UntilBattle();
        // The timer is nearly spent, so the round ends at once.
        game.ruleModule.timeCount = 0.01f;
        // The doors stand closed a moment after the round's end, before the victor reaches them.
        for (int i = 0; i < 300 && game.world.getEntitys<Door>().Count < 3; i++) {
            Play.Input("frames 2");
        }
        Player victor = game.ruleModule.tempVictory;
        TeleportBackShop pad = game.world.getEntitys<TeleportBackShop>().First(t => t.levelElement == LevelElement.rock);
        // The door nearest the rock pad is used, so both routes start from the same place.
        Door door = game.world.getEntitys<Door>().OrderBy(d => (d.pos - pad.pos).sqrMagnitude).First();
        Assert.True(door.block.activeSelf);
        // The count of routes is taken before the choice, so exactly one new route must be added.
        int routes = game.ruleModule.levelElementRecord.Count;
        if (byDoor) {
            // The closed door stops the victor; it opens, and the victor steps into it.
            victor.flyTo(door.pos);
            Play.Input("frames 30");
        }
        victor.flyTo(byDoor ? door.pos : pad.pos);
        Play.Input("frames 30");
        Assert.Equal(routes + 1, game.ruleModule.levelElementRecord.Count);
        Assert.Equal(byDoor ? LevelElement.forest : LevelElement.rock, game.ruleModule.levelElement);
        // Only the door route opens the door.
        Assert.Equal(byDoor, !door.block.activeSelf);
        // Only the pad route gives the champion award.
        Assert.Equal(!byDoor, victor.hasBuff("levelAward_champion"));
    }
}
