/*
 * Controls a computer-driven player. Each time the AI submodule allows a think tick, the robot
 * records its position for stuck detection, picks a target through searchTarget and refreshes its
 * skill table. It then acts by round state: it walks to shop or door targets in BattleField and
 * ChoiceDoor rounds, and otherwise escapes lava, carries fragments to the altar, drinks potions
 * and fights through checkAttack. Between think ticks, update runs checkAttack on a timer.
 * searchTarget writes targetEnt and attackTarget, which think and checkAttack read; hate from
 * human attackers builds in onHurt, decays in updateHatePlayers and steers targeting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

public class Robot : Player {
	/// <summary>
	/// Pool of main scroll ids. setupRobot picks one index at random, and marketBuy buys or
	/// upgrades it and wears it in equip slot 1, which setupScrollInfo maps to aiSkillInfoArr[3].
	/// </summary>
	string[] mainScrollNameArr = new string[]{"common_iceBullet", 
        "common_iceLance",
        "common_fireball",
        "common_frostbolt",
        "common_lightningThunder",
        "common_lightningArrow",

        "common_fireAerolite",
        "common_tornado",
    };
	/// <summary>
	/// Pool of support scroll ids, handled like the main pool but worn in equip slot 2, so its
	/// skill info lands in aiSkillInfoArr[4].
	/// </summary>
	string[] supScrollNameArr = new string[]{"scroll_whiteShield", 
        "common_addSpeed",
        "common_flash",
        "common_iceTotem", "common_fireTotem", "common_lightningTotem",

        "common_purify",
        "common_fireStrike",
        "common_darkball",
        "common_grass",
        "common_windShieldMinion"
    };
    /// <summary>
    /// Red potions are restocked by marketBuy and drunk in think when hp falls below half.
    /// </summary>
    string potionRed = "potionRed";
    /// <summary>
    /// Blue potions are drunk when mp falls below half.
    /// </summary>
    string potionBlue = "potionBlue";
    /// <summary>
    /// Meat is bought by id from the Food list, but think eats any item whose usage is Food rather
    /// than looking it up by this id.
    /// </summary>
    string meat = "meat";

    /// <summary>
    /// Current goal entity, reassigned by searchTarget on every think and cleared by loiterAway. It
    /// may be a pickup, a box, a door, a boss or a player.
    /// </summary>
    public Entity targetEnt;
    /// <summary>
    /// True while escaping lava. It makes checkAttack return 3 at once, and the first think after
    /// leaving lava spends its tick resetting the path.
    /// </summary>
    public bool getAwayFromLava = false;
    /// <summary>
    /// Wander destination used when there is no target; Vector2.zero means none is chosen yet.
    /// checkAttack resets it whenever a target exists.
    /// </summary>
    Vector2 loiterPos;
    /// <summary>
    /// Set by searchTarget: true means targetEnt should be hit with skills, false means checkAttack
    /// only asks think to walk to it.
    /// </summary>
    public bool attackTarget = false;
    /// <summary>
    /// Five skill slots: 0 is the main skill, 1 is the sp skill, and 2 to 4 hold the scrolls in
    /// equip slots 0 to 2.
    /// </summary>
    AiSkillInfo[] aiSkillInfoArr;
    /// <summary>
    /// Set for 3 seconds by loiterAway(true). While set, searchTarget does nothing and think sends
    /// the robot to a safe position.
    /// </summary>
    bool isSuperLoiter;
    /// <summary>
    /// Set for 6 seconds by loiterAway(). It widens item and box search ranges and skips player and
    /// boss targeting.
    /// </summary>
    bool isLoiter;
    /// <summary>
    /// Shuffled equipment ids. Entries filtered out in setupRobot stay null, and marketBuy only
    /// tries the first two.
    /// </summary>
    string[] equipNameArr;
    int mainScrollIndex;
    int supScrollIndex;
    /// <summary>
    /// Marks that this BattleField round's shopping is done. It is reset in every other round
    /// state, so the robot shops once per BattleField round.
    /// </summary>
    bool hasBought;
    AISubModule ai;
    /// <summary>
    /// Alternates on each shopping visit between buying the main scroll and the support scroll.
    /// </summary>
    bool buyMainScroll;
    /// <summary>
    /// Set after the first equipment purchase attempt and never reset in this class, so equipment
    /// is bought at most once.
    /// </summary>
    bool hasBuyEquip;
    /// <summary>
    /// True once a random door has been chosen, so the route is not re-rolled every think. It is
    /// cleared while a teleport shop exists.
    /// </summary>
    bool hasSelectRoute;

    /// <summary>
    /// Emotion id tables, one per mood. robotShowEmotion picks a random entry from the given table.
    /// </summary>
    static readonly byte[] happyEmotions = new byte[]{ 1, 3, 10, 28 };
    static readonly byte[] sadEmotions = new byte[]{ 4, 13, 24 };
    static readonly byte[] angryEmotions = new byte[]{ 2, 15 };
    static readonly byte[] idiotEmotions = new byte[]{ 9, 19, 23 };
    static readonly byte[] crazyEmotions = new byte[]{ 18 };

    public bool isNoobRobot;
    /// <summary>
    /// Accumulates frame time while the AI cannot think. checkAttack runs once it reaches the limit
    /// set in update.
    /// </summary>
    float attackTimer;
    /// <summary>
    /// Human players who hurt this robot, with a decaying hate value each.
    /// </summary>
    public List<HatePlayer> hatePlayers = new List<HatePlayer>();

    /// <summary>
    /// Fragments the robot wants before heading to the altar. It starts at 2, is re-rolled when the
    /// robot loses the championship, and is capped at the player count after triggering the altar.
    /// </summary>
    int needFragmentCount;
    /// <summary>
    /// Champion seen on the previous think, compared with the current one to show emotions only
    /// when the champion changes.
    /// </summary>
    Player lastChampion;
    /// <summary>
    /// The last 10 positions, one per think tick, newest at index 0. A zero in the final slot means
    /// the history is not yet full.
    /// </summary>
    Vector2[] lastPosArr;
    /// <summary>
    /// Recomputed by each checkAttack call. It is only true when the robot is the altar champion
    /// and holds at least needFragmentCount fragments.
    /// </summary>
    public bool isChampionSelf;
    /// <summary>
    /// Level 0 is the weak setting: slower thinking, a longer attack interval, more random
    /// wandering, faster hate decay and a preference for attacking robots over humans.
    /// </summary>
    public int intelligence;
    bool lastSuperStuck;
    /// <summary>
    /// Random offset chosen once at start and added to the point approached in BattleField rounds,
    /// so each robot aims at its own spot near the target.
    /// </summary>
    Vector2 liftRandomPos;
    
    protected override void start() {
        base.start();
        // Ten samples hold the stuck-detection history; checkIsStuck relies on this length for its
        // super-stuck test.
        lastPosArr = new Vector2[10];
        // intelligence must be set before setupRobot, which reads it to choose think times.
        if (myApp.gameMode == GameMode.tutor || myApp.gameMode == GameMode.tutorSoloRobot) {
            intelligence = 0;
        } else if (myApp.gameMode == GameMode.single) {
            intelligence = myApp.lobbyModule.singleAILevel;
        } else {
            intelligence = 1;
        }
        setupRobot();
        liftRandomPos = MyUtility.getRandomVector2(1.2f, false);
    }
	/// <summary>
	/// Creates and configures the AI submodule, rolls the scroll choices and builds the equipment
	/// shopping list. It leaves the AI disabled for DASH_BREAK_MAGNI seconds.
	/// </summary>
	public void setupRobot() {
        ai = gameObject.AddComponent<AISubModule>();
        // Think interval in seconds. Intelligence 0 uses 1 to 1.6 instead of 0.6 to 1.2.
        ai.thinkTimeMin = 0.6f;
        ai.thinkTimeMax = 1.2f;
        if (intelligence == 0) {
            ai.thinkTimeMin = 1f;
            ai.thinkTimeMax = 1.6f;
        }
        // These heroes get DASH_BREAK_MAGNI added to their minimum think time.
        if (hero == Hero.Assassin || (int)hero == 0) {
            ai.thinkTimeMin += DASH_BREAK_MAGNI;
        }

        // The AI stays off until the delayed invoke below enables it, so no thinking happens
        // during the first DASH_BREAK_MAGNI seconds.
        ai.enabled = false;
        ai.unimpedPath = new UnimpedPathDebug();
        addSub(ai);

        invoke(() => {
            ai.enabled = true;
        }, DASH_BREAK_MAGNI);

        aiSkillInfoArr = new AiSkillInfo[5];
        // MyUtility.random with an int range is used as an array index here, so each pool entry
        // can be chosen.
        mainScrollIndex = MyUtility.random(0, mainScrollNameArr.Length);
        supScrollIndex = MyUtility.random(0, supScrollNameArr.Length);

        StoreGoodData sgd = data.storeGoodContainer.getDefaultGoodData();

        StoreGood[] allGoodArr = sgd.equipList;
        equipNameArr = new string[allGoodArr.Length];
        
        // Copies usable equipment ids by index. Skipped entries stay null, so the array keeps
        // equipList's length and the shuffle mixes those nulls in; marketBuy skips them.
        for (int i = 0; i < allGoodArr.Length; i++) {
            if (!string.IsNullOrEmpty(allGoodArr[i].id)) {
                if (allGoodArr[i].id.StartsWith("store_sort")) {
                    continue;
                }
            }

            // For the local player's own robot, equipment above the account's level is left out.
            if (isSelf && allGoodArr[i].unlockLevel > myApp.playerAccount.playerLevel) {
                continue;
            }
            equipNameArr[i] = allGoodArr[i].id;
        }
        MyUtility.shuffle(equipNameArr);
        
        // The first shopping visit buys the main scroll, and each visit after that alternates.
        buyMainScroll = true;
        // Two fragments are needed before the first altar run.
        needFragmentCount = 2;
    }
    
    /// <summary>
    /// Fills slots 0 and 1 from the current main and sp skills. It runs on every think, so a
    /// changed skill is picked up; a skill that becomes null leaves its old entry in place.
    /// </summary>
    void setupSkillInfo() {
        if (mainSkill != null) {
            aiSkillInfoArr[0] = ai.getAiSkillInfo(mainSkill);
        }
        if (spSkill != null) {
            aiSkillInfoArr[1] = ai.getAiSkillInfo(spSkill);
        }
    }

    /// <summary>
    /// Maps the scrolls in equip slots 0 to 2 to aiSkillInfoArr[2] to [4]. Empty slots are skipped,
    /// so their old entries stay.
    /// </summary>
    void setupScrollInfo() {
        EquipSlot[] allSlot = equipBody.equipSlotArr;
        for (int i = 0; i < 3; i++) {
            if (allSlot[i].item == null) {
                continue;
            }

            // The item's value is read as a skill data index. For example, the scroll in slot 1
            // ends up in aiSkillInfoArr[3], which marketBuy checks for upgrades.
            ushort scrollDataIndex = (ushort)allSlot[i].item.value;
            SkillData subSkill = data.getSkillData(scrollDataIndex);

            aiSkillInfoArr[i + 2] = ai.getAiSkillInfo(subSkill);
        }
    }
    
    protected override void update() {
        // Only the owning instance of a robot makes decisions; every instance still runs
        // base.update.
        if (isMine && isRobot) {
            if (ai.canThink()) {
                think();
            } else {
                // Between thinks, attacks are retried every 0.2 seconds, or every 0.8 seconds at
                // intelligence 0, once canActing(false) allows it.
                attackTimer += Time.deltaTime;
                float limitTime = 0.2f;
                if (intelligence == 0) {
                    limitTime = 0.8f;
                }
                if (attackTimer >= limitTime && canActing(false)) {
                    checkAttack();
                }
            }
            // Hate decays every frame, whether or not the robot thinks that frame.
            updateHatePlayers();
        }
        base.update();
    }

    /// <summary>
    /// Shifts the position history and reports stuck when the current position equals samples 1 and
    /// 2, that is, three identical think samples. It reports super stuck when all 10 samples are
    /// equal. Both stay false until the tenth sample slot is non-zero, so after clearLastPosArr
    /// detection waits about 10 thinks.
    /// </summary>
    void checkIsStuck(out bool isStuck, out bool isSuperStuck) {
        isStuck = true;
        isSuperStuck = true;

        // Shifting from the end keeps each older sample before it is overwritten.
        for (int i = lastPosArr.Length - 1; i >= 1; i--) {
            lastPosArr[i] = lastPosArr[i - 1];
        }
        lastPosArr[0] = pos;

        if (lastPosArr[lastPosArr.Length - 1] != Vector2.zero) {
            for (int i = 1; i < 3; i++) {
                if (lastPosArr[i] != pos) {
                    isStuck = false;
                    isSuperStuck = false;
                    break;
                }
            }
            if (isStuck) {
                // Only checked when already stuck, because super stuck is a stricter form of the
                // same test.
                for (int i = 3; i < lastPosArr.Length; i++) {
                    if (lastPosArr[i] != pos) {
                        isSuperStuck = false;
                        break;
                    }
                }
            }
        } else {
            isStuck = false;
            isSuperStuck = false;
        }
    }
    
    protected void think() {
        // Debug flag: the robot wanders instead of engaging.
        if (DebugModule.info.dontHitMe) {
            loiterAway();
        }
        
        bool isStuck;
        bool isSuperStuck;
        // Stuck detection runs before searchTarget so the history records where the robot stood
        // when this tick began.
        checkIsStuck(out isStuck, out isSuperStuck);
        
        searchTarget();

        // Skill info is refreshed before any branch casts, so cooldown checks see current skills.
        setupSkillInfo();

        // BattleField: shop once, then walk to the target point shifted 0.5 to the left plus this
        // robot's fixed random offset.
        if (myGame.ruleModule.roundState == RoundState.BattleField.index) {
            if (!hasBought) {
                marketBuy();
                hasBought = true;
            }
            
            if (targetEnt != null) {
                Vector2 front = targetEnt.pos;
                front.x-=0.5f;

                front += liftRandomPos;
                ai.moveTo(front);
            }
        } else if (myGame.ruleModule.roundState == RoundState.ChoiceDoor.index) {
            if (targetEnt != null) {
                if (targetEnt is TeleportBackShop || targetEnt is Door) {
                    var coll = targetEnt.transform.Find("Coll");
                    if (coll) {
                        var colPos = coll.position;

                        if (distance(this, colPos, DisCompare.Greater, 3)) {
                            colPos.y-=2;
                            ai.moveTo(colPos);
                        } else {
                            ai.moveTo(colPos);
                        }
                    }
                }
            }
        } else {
            // Any other round state is the fighting phase. Clearing hasBought here lets the next
            // BattleField round shop again.
            hasBought = false;
        
            if (isInLava) {
                // The path to a safe spot is requested only on the first lava tick, so later ticks
                // keep following it.
                if (!getAwayFromLava) {
                    var safePos = ai.findSafePos();
                    ai.moveTo(safePos, false);
                }
                getAwayFromLava = true;
                
                Vector2[] path = ai.path;
                if (path != null) {
                    AiSkillInfo si = null;
                    // Finds a ready Dash or Flash skill; if several qualify, the last one in array
                    // order is used.
                    for (int i = 0; i < aiSkillInfoArr.Length; i++) {
                        AiSkillInfo info = aiSkillInfoArr[i];
                        if (info == null) {
                            continue;
                        }
                        if (cdModule.isInCDTime(info.skill)) {
                            continue;
                        }

                        SkillData SkillData = info.skill;
                        if (SkillData.type == SkillType.Dash ||
                            SkillData.type == SkillType.Flash) {
                            si = info;
                        }
                    }
                
                    if (si != null) {
                        // Casts toward the last point of the escape path. Clearing the flag means
                        // the next think, if still in lava, requests a new safe path.
                        robotUseSkill(si.skill, null, path[path.Length - 1]);
                        getAwayFromLava = false;
                    }
                }
            } else {
                Altar altar = myGame.ruleModule.altar;
                // On the first tick after leaving lava, the robot drops the path, zeroes
                // ai.thinkTime and does nothing else this tick.
                if (getAwayFromLava) {
                    ai.path = null;
                    ai.thinkTime = 0;
                    getAwayFromLava = false;
                    return;
                }
                
                // Super stuck triggers a 3-second super loiter. The crazy emotion is shown only on
                // the tick the state begins, not on every stuck tick.
                if (isSuperStuck) {
                    loiterAway(true);

                    if (lastSuperStuck != isSuperStuck) {
                        robotShowEmotion(crazyEmotions, 1);
                    }
                }
                
                lastSuperStuck = isSuperStuck;

                // While super-loitering, the champion stays by the altar and everyone else heads
                // to a safe position.
                if (isSuperLoiter) {
                    if (isChampionSelf) {
                        moveInAltar();
                    } else {
                        ai.moveToSafePos();
                    }
                }

                Player champion = null;
                // Tracks champion changes in last-round mode. Winning the championship may show a
                // happy emotion; losing it may show a sad one and re-rolls how many fragments to
                // collect, with the upper bound min(player count, 4).
                if (myGame.ruleModule.levelData.rankType == RankType.lastRound && altar != null) {
                    champion = altar.champion;
                    if (lastChampion != champion) {
                        if (champion == this) {
                            robotShowEmotion(happyEmotions, 0.2f);
                        } else if (lastChampion == this) {
                            robotShowEmotion(sadEmotions, 0.2f);
                            
                            int maxLimit = Mathf.Min(myGame.playerInfos.Length, 4);
                            needFragmentCount = MyUtility.random(1, maxLimit);
                        }
                        lastChampion = champion;
                    }
                }

                // With enough fragments and no champion, the robot triggers the altar within 0.5
                // units, or walks toward it and skips the rest of this tick.
                if (champion == null && heroFragList.Count >= needFragmentCount) {
                    if (distance(this, altar, DisCompare.Less, 0.5f)) {
                        triggerAltar();

                        if (needFragmentCount > myGame.playerInfos.Length) {
                            needFragmentCount = myGame.playerInfos.Length;
                        }
                    } else {
                        ai.moveTo(myGame.ruleModule.altar.pos);
                        return;
                    }
                }
                
                if (isStuck) {
                    loiterAway();
                }

                // The red potion is only tried below half hp, because of the short-circuit. If one
                // was drunk and hp is below a quarter, the robot also wanders off.
                if (hp < hpMax * 0.5f && 
                    tryUseItem(potionRed)) {
                    if (hp < hpMax * 0.25f) {
                        loiterAway();
                    }
                }
                
                if (mp < mpMax * 0.5f) {
                    tryUseItem(potionBlue);
                }
                
                if (sp < spMax * 0.5f) {
                    // With a null id, tryUseItem picks the first stored item whose usage is Food.
                    tryUseItem(null, ItemUsage.Food);
                }
                
                // checkAttack returns 0 when it acted or is waiting, 1 to approach targetEnt, 2
                // when there is no target, 3 while escaping lava and 4 when the altar is
                // unclaimed. The champion ignores the code and stays near the altar.
                int attackStatus = checkAttack();
                if (isChampionSelf) {
                    moveInAltar();
                } else if (attackStatus == 1) {
                    ai.moveTo(targetEnt.pos);
                } else if (attackStatus == 2) {
                    // A new wander point is chosen only when none exists or the current one is
                    // within 0.5 units.
                    if (loiterPos == Vector2.zero || distance(this, loiterPos, DisCompare.Less, 0.5f)) {
                        loiterPos = ai.findSafePos();
                        ai.moveTo(loiterPos);
                    }
                }
            }
        }
        
        // On a calm tick, with no loitering and no hated players, the robot wanders off with a
        // 1.5% chance per think, or 3% at intelligence 0, and may show an idiot emotion.
        if (!isLoiter && hatePlayers.Count == 0) {
            float chance = 0.015f;
            if (intelligence == 0) {
                chance = 0.03f;
            }
            
            float r = MyUtility.random(0, 1f);
            if (r < chance) {
                robotShowEmotion(idiotEmotions, 0.3f);
                loiterAway();
            }
        }
    }

    /// <summary>
    /// Moves the robot toward a safe spot near the altar. If any waypoint of the resulting path
    /// lies more than 3 units from the altar, the whole path is dropped, so the champion never
    /// leaves the altar area.
    /// </summary>
    void moveInAltar() {
        Altar altar = myGame.ruleModule.altar;
        if (altar) {
            var altarPos = altar.pos;
            var safePos = myGame.mapModule.safePos(altarPos, 3);
            ai.moveTo(safePos);
                
            if (ai.path != null) {
                for (int i = 0; i < ai.path.Length; i++) {
                    if (distance(ai.path[i], altar, DisCompare.Greater, 3)) {
                        ai.path = null;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Casts any ready self skill and attacks or approaches targetEnt, returning the status code
    /// that think uses to decide movement.
    /// </summary>
    int checkAttack() {
        if (getAwayFromLava) {
            return 3;
        }

        // Engineer: whenever the main skill is ready, it is cast at the nearest living other
        // player. Maximizing negative distance picks the minimum distance, and the target stays
        // null if there is no candidate.
        if (hero == Hero.Engineer && aiSkillInfoArr[0] != null && !cdModule.isInCDTime(aiSkillInfoArr[0].skill)) {
            Player target = null;
            float maxValue = -10000f;
            if (myGame.playerInfos != null) {
                foreach (PlayerInfo info in myGame.playerInfos) {
                    Player player = info.ent;
                    if (player == null) {
                        continue;
                    }
                    if (player == this) {
                        continue;
                    }
                    if (player.isDead) {
                        continue;
                    }

                    float value = -distance(this, player);
                    if (maxValue < value) {
                        maxValue = value;
                        target = player;
                    }
                }
            }
            
            robotUseSkill(aiSkillInfoArr[0].skill, target);
        }

        isChampionSelf = false;

        // Only in last-round mode with enough fragments: an unclaimed altar returns 4 and skips
        // attacking, and being champion sets isChampionSelf.
        if (myGame.ruleModule.levelData.rankType == RankType.lastRound &&
            heroFragList.Count >= needFragmentCount) {
            var altar = myGame.ruleModule.altar;
            if (altar != null) {
                if (altar.champion == null) {
                    return 4;
                }

                if (altar.champion == this) {
                    isChampionSelf = true;
                }
            }
        }

        if (isChampionSelf) {
            Altar altar = myGame.ruleModule.altar;
            // A champion more than 2 units from the altar does not attack; think moves it back
            // with moveInAltar.
            if (distance(this, altar, DisCompare.Greater, 2)) {
                return 0;
            }
        }

        AiSkillInfo si = null;
        AiSkillInfo siForSelf = null;
        AiSkillInfo siFlash = null;
        // Sorts ready skills: the last self-targeted one, the last Dash or Flash, and otherwise
        // the longest range, with ties keeping the earlier slot.
        for (int i = 0; i < aiSkillInfoArr.Length; i++) {
            AiSkillInfo info = aiSkillInfoArr[i];
            if (info == null) {
                continue;
            }
            if (cdModule.isInCDTime(info.skill)) {
                continue;
            }
            
            SkillData skill = info.skill;
            if (info.isForSelf) {
                siForSelf = info;
            } else if (skill.type == SkillType.Dash ||
                       skill.type == SkillType.Flash) {
                siFlash = info;
            } else if (si == null || info.range > si.range) {
                si = info;
            }
        }
        
        if (isChampionSelf) {//ignore flash
            siFlash = null;
        }
        
        // A ready self skill is cast on every check, with or without a target.
        if (siForSelf != null) {
            robotUseSkill(siForSelf.skill, this);
        }
        
        if (targetEnt != null) {
            loiterPos = Vector2.zero;
            if (attackTarget) {
                // Boxes are checked before the general AssetsPoint branch and are hit only with
                // the main skill in slot 0. Out of range returns 1 to walk closer.
                if (targetEnt is StorageBox) {
                    if (aiSkillInfoArr[0] != null) {//0 : main skill
                        if (distance(this, targetEnt, DisCompare.Less, aiSkillInfoArr[0].range)) {
                            robotStopMoving();
                            robotUseSkill(aiSkillInfoArr[0].skill, targetEnt as AssetsPoint);
                            // The history is cleared after attacking so standing still to cast is
                            // not counted as being stuck.
                            clearLastPosArr();
                        } else {
                            return 1;
                        }
                    }
                } else if (targetEnt is AssetsPoint) {
                    if (si != null) {
                        // An attack needs both range and an unobstructed tube between the robot
                        // and the target.
                        bool isUnimpedTarget = myGame.pathFinding.checkIsUnimpeded_tube(pos, 
                                                                                        targetEnt.pos, 
                                                                                        false);

                        if (distance(this, targetEnt, DisCompare.Less, si.range) && isUnimpedTarget) {
                            // The champion predicts where a Normal skill would carry it: dashDis ×
                            // 1.2 along the attack direction, so a dashDis of 2 lands 2.4 units
                            // ahead. If that point is more than 3 units from the altar, it does
                            // not cast.
                            if (isChampionSelf && si.skill.type == SkillType.Normal) {
                                Vector2 dir = (targetEnt.pos - pos).normalized;
                                Vector2 attackPos = pos + si.dashDis * 1.2f * dir;
                                
                                // Stored only for OnDrawGizmos to show the predicted attack line.
                                tempCurrPos = pos;
                                tempAttackPos = attackPos;
                                
                                Altar altar = myGame.ruleModule.altar;
                                if (distance(attackPos, altar, DisCompare.Greater, 3)) {
                                    return 1;
                                }
                            }

                            robotStopMoving();
                            robotUseSkill(si.skill, targetEnt as AssetsPoint);
                            clearLastPosArr();
                        } else {
                            // Out of range or blocked: a target player standing in lava is left
                            // alone, returning 0. Otherwise the robot flashes toward the target,
                            // or returns 1 to walk there.
                            bool isInLava = false;
                            if (targetEnt is Player) {
                                isInLava = (targetEnt as Player).isInLava;
                            }
                            
                            if (!isInLava) {
                                if (siFlash != null) {
                                    robotUseSkill(siFlash.skill, targetEnt as AssetsPoint);
                                } else {
                                    return 1;
                                }
                            }
                        }
                    } else if (aiSkillInfoArr[0] != null) {
                        if (distance(this, targetEnt, DisCompare.Less, aiSkillInfoArr[0].range*0.6f)) {

                        } else if (distance(this, targetEnt, DisCompare.Greater, aiSkillInfoArr[0].range*1.4f)) {
                            bool isInLava = false;
                            if (targetEnt is Player) {
                                isInLava = (targetEnt as Player).isInLava;
                            }
                            
                            if (!isInLava) {
                                if (siFlash != null) {
                                    robotUseSkill(siFlash.skill, targetEnt as AssetsPoint);
                                } else {
                                    return 1;
                                }
                            }
                        }
                    }
                }
            } else {
                // Non-attack targets such as pickups and doors are only walked to.
                return 1;
            }
        } else {
            return 2;
        }

        return 0;
    }

    /// <summary>
    /// Zeroing all samples makes checkIsStuck treat the history as not yet full.
    /// </summary>
    void clearLastPosArr() {
        for (int i = 0; i < lastPosArr.Length; i++) {
            lastPosArr[i] = Vector2.zero;
        }
    }

    /// <summary>
    /// Each frame, each hate value drops by dt × (1 + 0.5 × hate) × factor, where factor is 2 at
    /// intelligence 0. For example, a hate of 10 with factor 1 first falls at 6 per second, so
    /// large grudges fade faster. Entries reaching 0 or whose player died are removed; iterating
    /// backwards keeps RemoveAt from skipping entries.
    /// </summary>
    void updateHatePlayers() {
        float factor = 1;
        if (intelligence == 0) {
            factor = 2;
        }
        for (int i = hatePlayers.Count - 1; i >= 0; i--) {
            HatePlayer hatePlayer = hatePlayers[i];
            hatePlayer.hateValue -= (Time.deltaTime + Time.deltaTime*hatePlayer.hateValue*0.5f)*factor;
            if (hatePlayer.hateValue <= 0 || hatePlayer.player.isDead) {
                hatePlayers.RemoveAt(i);
            }
        }
    }

    protected override void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp) {
        base.onHurt(attackInfo, beforeHp, afterHp);
        // Intelligence 0 ignores a hit 30% of the time, and also ignores attackers already hated
        // by another robot.
        if (isRobot) {
            bool goAhead = true;
            if (intelligence == 0) {
                float r = MyUtility.random(0, 1f);
                if (r < 0.3f) {
                    goAhead = false;
                }
                
                if (goAhead && (attackInfo.owner is Player)) {
                    var p = (attackInfo.owner as Player);
                    if (checkHasOtherHater(p)) {
                        goAhead = false;
                    }
                }
            }
            if (goAhead && attackInfo.owner is Player) {
                var p = (attackInfo.owner as Player);
                // Only human attackers are tracked; hits from robots never create hate.
                if (!p.isRobot) {
                    if (isLoiter) {
                        robotShowEmotion(angryEmotions, 0.2f);
                    }

                    HatePlayer hatePlayer = null;
                    // Each player has at most one entry, since a new entry is added only when no
                    // match is found; damage then accumulates on that entry.
                    for (int i = 0; i < hatePlayers.Count; i++) {
                        if (hatePlayers[i].player == p) {
                            hatePlayer = hatePlayers[i];
                        }
                    }
                    if (hatePlayer == null) {
                        hatePlayer = new HatePlayer();
                        hatePlayer.player = p;
                        hatePlayers.Add(hatePlayer);
                    }
                    hatePlayer.hateValue += attackInfo.damage;

                    // Being hurt ends normal loitering at once, so searchTarget can pick the
                    // attacker.
                    isLoiter = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns true when any other robot's hate list contains the player. Intelligence 0 uses this
    /// so that only one weak robot focuses on a given human.
    /// </summary>
    public bool checkHasOtherHater(Player p) {
        if (myGame && myGame.playerInfos != null) {
            foreach (PlayerInfo info in myGame.playerInfos) {
                if (info.ent == this) {
                    continue;
                }
                if (info.isRobot) {
                    Robot robot = info.ent as Robot;
                    foreach (HatePlayer hateP in robot.hatePlayers) {
                        if (hateP.player == p) {
                            return true;
                        }
                    }
                }
            }    
        }
        return false;
    }

    protected override void onKill(AssetsPoint ap) {
        base.onKill(ap);
        
        // Killing a human player shows a happy emotion 75% of the time.
        if (isRobot && ap is Player) {
            Player p = ap as Player;
            if (!p.isRobot) {
                robotShowEmotion(happyEmotions, 0.75f);
            }
        }
    }

    protected override void onDead() {
        base.onDead();
        
        if (isRobot) {
            robotShowEmotion(sadEmotions, 0.5f);
        }
    }

    /// <summary>
    /// Starts a timed wander that clears the target: 3 seconds for super, 6 otherwise. It has no
    /// effect during BattleField and ChoiceDoor, and calling it while already wandering does not
    /// extend the timer.
    /// </summary>
    public void loiterAway(bool isSuper = false) {
        if (isRobot && myGame.ruleModule.roundState != RoundState.BattleField.index && 
            myGame.ruleModule.roundState != RoundState.ChoiceDoor.index) {
            if (isSuper) {
                if (!isSuperLoiter) {
                    isSuperLoiter = true;
                    targetEnt = null;
                    invoke(() => {
                        isSuperLoiter = false;
                    }, 3);
                }
            } else {
                if (!isLoiter) {
                    isLoiter = true;
                    targetEnt = null;
                    invoke(() => {
                        isLoiter = false;
                    }, 6);
                }
            }
        }
    }
    
    /// <summary>
    /// Intelligence 0 only restocks consumables. Otherwise, the first call tries the first two
    /// shuffled equipment ids, and each call buys or upgrades one scroll, alternating between main
    /// and support.
    /// </summary>
    void marketBuy() {
        if (intelligence != 0) {
            if (!hasBuyEquip) {
                string sortName = null;

                sortName = equipNameArr[0];
                if (!string.IsNullOrEmpty(sortName)) {
                    tryBuy(StoreIndex.Equip, sortName);
                }
                
                sortName = equipNameArr[1];
                if (!string.IsNullOrEmpty(sortName)) {
                    tryBuy(StoreIndex.Equip, sortName);
                }
                
                hasBuyEquip = true;
            }
            
            if (buyMainScroll) {
                string sortName = mainScrollNameArr[mainScrollIndex];
                // If the main scroll slot already holds a skill below its maximum level, paying
                // for the scroll swaps in the entry one level up from the skill group. Otherwise a
                // level-0 copy of the chosen scroll is created.
                if (aiSkillInfoArr[3] != null) {
                    SkillData sd = aiSkillInfoArr[3].skill;
                    if (sd.level < sd.levelMax && tryBuy(StoreIndex.Scroll, sortName)) {
                        sd = sd.group.dataArr[sd.level + 1];
                        ItemInfo ii = myGame.itemModule.create(data.defaultScrollID, (short)sd.index);
                        wear(ii, 1);
                    }
                } else {
                    if (tryBuy(StoreIndex.Scroll, sortName)) {
                        SkillData sd = data.getSkillData(sortName, 0);
                        ItemInfo ii = myGame.itemModule.create(data.defaultScrollID, (short)sd.index);
                        wear(ii, 1);
                    }
                }
                
                // The flag flips even when the purchase failed, so the next visit tries the other
                // scroll.
                buyMainScroll = false;
            } else {
                string sortName = supScrollNameArr[supScrollIndex];
                if (aiSkillInfoArr[4] != null) {
                    SkillData sd = aiSkillInfoArr[4].skill;
                    if (sd.level < sd.levelMax && tryBuy(StoreIndex.Scroll, sortName)) {
                        sd = sd.group.dataArr[sd.level + 1];
                        ItemInfo ii = myGame.itemModule.create(data.defaultScrollID, (short)sd.index);
                        wear(ii, 2);
                    }
                } else {
                    if (tryBuy(StoreIndex.Scroll, sortName)) {
                        SkillData sd = data.getSkillData(sortName, 0);
                        ItemInfo ii = myGame.itemModule.create(data.defaultScrollID, (short)sd.index);
                        wear(ii, 2);
                    }
                }
                
                buyMainScroll = true;
            }
            
            // Refreshes aiSkillInfoArr[2..4] so the next upgrade check and combat see the newly
            // worn scrolls.
            setupScrollInfo();
        }

        // Each consumable is bought only when none is held.
        if (!storage.hasItem(potionRed)) {
            tryBuy(StoreIndex.Item, potionRed);
        }
        if (!storage.hasItem(potionBlue)) {
            tryBuy(StoreIndex.Item, potionBlue);
        }
        if (!storage.hasItem(meat)) {
            tryBuy(StoreIndex.Food, meat);
        }
    }

    /// <summary>
    /// Buys a good by id from the default store. It requires money of at least the full price but
    /// deducts floor(price × 0.8); for example, a price of 50 needs 50 and costs 40. Returns true
    /// on purchase. Scroll purchases only charge, and the caller creates and wears the scroll.
    /// </summary>
    bool tryBuy(int type, string id) {
        ItemInfo ii = null;
        if (type == StoreIndex.Item || type == StoreIndex.Food) {
            StoreGood[] allGood = null;
            StoreGoodData sgd = data.storeGoodContainer.getDefaultGoodData();
        
            if (type == StoreIndex.Item) {
                allGood = sgd.itemList;
            } else {
                allGood = sgd.foodList;
            }
            foreach (StoreGood good in allGood) {
                if (good.id == id && money >= good.price) {
                    ii = myGame.itemModule.create(good.id, 0);
                    addItem(ii, false);
                
                    money -= Mathf.FloorToInt(good.price * 0.8f);
                    setMoney(money);
                    return true;
                }
            }
        } else if (type == StoreIndex.Scroll) {
            StoreGoodData sgd = data.storeGoodContainer.getDefaultGoodData();
            StoreGood[] scrollArr = sgd.scrollList;
            foreach (StoreGood good in scrollArr) {
                if (good.id == id && money >= good.price) {
                    money -= Mathf.FloorToInt(good.price * 0.8f);
                    setMoney(money);
                    return true;
                }
            }
        } else if (type == StoreIndex.Equip) {
            EquipSlot[] equipSlotArr = equipBody.equipSlotArr;
            // Equipment can only be bought while slot 3 or slot 4 is empty and neither slot
            // already holds the same kind.
            bool canBuy = equipSlotArr[3].item == null || equipSlotArr[4].item == null;
            ItemInfo tempInfo = equipSlotArr[3].item;
            if (tempInfo != null && tempInfo.data.kindID == id) {
                canBuy = false;
            }
            tempInfo = equipSlotArr[4].item;
            if (tempInfo != null && tempInfo.data.kindID == id) {
                canBuy = false;
            }
            
            if (canBuy) {
                StoreGoodData sgd = data.storeGoodContainer.getDefaultGoodData();
                StoreGood[] allGood = sgd.equipList;
                foreach (StoreGood good in allGood) {
                    if (good.id == id && money >= good.price) {
                        ii = myGame.itemModule.create(good.id, 0);
                        wear(ii, -1);
                        
                        money -= Mathf.FloorToInt(good.price * 0.8f);
                        setMoney(money);
                        return true;
                    }
                }
            }
        }

        return false;
    }
    
    /// <summary>
    /// Uses the item with the given kind id, or, when kindID is null, the first stored item whose
    /// usage matches. Returns true when a use request was sent.
    /// </summary>
    bool tryUseItem(string kindID, ItemUsage usage = ItemUsage.Nothing) {
        StorageSlot slot = null;
        if (kindID != null) {
            slot = storage.getSlot(kindID);
        } else {
            StorageSlot[] slotArr = storage.slots;
            foreach (StorageSlot t in slotArr) {
                if (t.item == null) {
                    continue;
                }
                ItemData t1 = t.item.data as ItemData;
                if (t1 != null && t1.usage == usage) {
                    slot = t;
                    break;
                }
            }
        }

        if (slot != null) {
            UseItemRequest req = new UseItemRequest();
            req.item = slot.item;
            req.slotIndex = slot.index;
            useItem(req);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Aims at the target's own position by passing Vector2.zero as the explicit point.
    /// </summary>
    void robotUseSkill(SkillData skill, AssetsPoint target) {
        robotUseSkill(skill, target, Vector2.zero);
    }
    /// <summary>
    /// Builds and sends a skill request unless controls are locked. An explicit non-zero point, or
    /// a null target, aims at targetPos; otherwise the target's position is used. The slot is found
    /// by comparing the skill against mainSkill and spSkill, and anything else counts as a scroll.
    /// </summary>
    void robotUseSkill(SkillData skill, AssetsPoint target, Vector2 targetPos) {
        if (myGame.isLockControl) {
            return;
        }
        UseSkillRequest req = new UseSkillRequest();
        req.skill = skill;
        req.target = target;
        if (target == null || targetPos != Vector2.zero) {
            req.dir = targetPos - pos;
            req.pos = targetPos;
        } else {
            req.dir = target.pos - pos;
            req.pos = target.pos;
        }
        // The AI's facing follows the cast direction.
        ai.forward = req.dir;
        if (skill == mainSkill) {
            req.skillPos = SkillPos.MainSkill;
        } else if (skill == spSkill) {
            req.skillPos = SkillPos.SpSkill;
        } else {
            req.skillPos = SkillPos.Scroll;
        }
        useSkill(req);
    }

    /// <summary>
    /// Halts movement and drops the AI path so the robot stands still while casting.
    /// </summary>
    void robotStopMoving() {
        movingDir = Vector2.zero;
        isStopped = true;
        ai.path = null;
    }

    /// <summary>
    /// Chooses targetEnt and attackTarget. In BattleField and ChoiceDoor rounds it picks the
    /// teleport shop or a random door. Otherwise, in order, it tries hero fragments, the champion,
    /// a hated player, hero-specific pickups, general pickups, storage boxes, a boss, and finally a
    /// scored player.
    /// </summary>
    void searchTarget() {
        if (myGame.ruleModule.roundState == RoundState.BattleField.index || 
            myGame.ruleModule.roundState == RoundState.ChoiceDoor.index) {
            var tpShop = myGame.world.getEntity("teleportDoorPos");
            // While the teleport shop entity exists it is always the target, and route selection
            // resets for later.
            if (tpShop) {
                targetEnt = tpShop;

                hasSelectRoute = false;
            } else if (hasBuff(data.routeKey)) {
                if (!hasSelectRoute) {
                    targetEnt = null;
                    
                    List<Entity> doorList = new List<Entity>();
                    foreach (Entity entity in myGame.world.allEntList) {
                        if (entity is TeleportBackShop ||
                            entity is Door) {
                            var coll = entity.transform.Find("Coll");
                            if (coll) {
                                doorList.Add(entity);
                            }
                        }
                    }
                    
                    if (doorList.Count > 0) {
                        int index = MyUtility.random(0, doorList.Count);
                        targetEnt = doorList[index];
                    }

                    if (targetEnt != null) {
                        hasSelectRoute = true;
                    }
                }
                
                attackTarget = false;
            }
            
            attackTarget = false;
        } else {
            // During a super loiter the target stays null, because loiterAway cleared it.
            if (isSuperLoiter) {
                return;
            }

            Player champion = null;
            if (myGame.ruleModule.levelData.rankType == RankType.lastRound) {
                var altar = myGame.ruleModule.altar;
                champion = altar.champion;
            }
            
            if (champion != this) {
                // Fragments are searched within 20 units, or only 5 when someone already holds the
                // altar. The champion itself does not collect fragments.
                float searchDis = 20;
                if (champion != null) {
                    searchDis = 5;
                }
                targetEnt = ai.searchEntity<StuffItem>(searchDis, new string[]{"heroFragment"}, null, true);//getting Items
                attackTarget = false;

                if (targetEnt) {
                    return;
                }
            }
            
            if (champion != null) {
                if (champion != this) {
                    targetEnt = champion;
                    attackTarget = true;
                    return;
                } else {
                    // The champion scores each living other player as (20 − distance) × 2 + human
                    // bonus + missing hp fraction. For example, a full-hp human 5 units away
                    // scores 30 + 2 + 0 = 32, while a half-hp robot 4 units away scores 32 + 0 +
                    // 0.5 = 32.5. Intelligence 0 gives the bonus to robots instead.
                    float maxValue = -10000;
                    if (myGame.playerInfos != null) {
                        foreach (PlayerInfo playerInfo in myGame.playerInfos) {
                            Player player = playerInfo.ent;
                            if (player == null) {
                                continue;
                            }
                            if (player == this) {
                                continue;
                            }
                            if (player.isDead) {
                                continue;
                            }

                            float disPart = (20 - distance(this, player)) * 2;
                            float isRobotPart = playerInfo.isRobot ? 0 : 2;
                            float hpPart = 1f - player.hp / player.hpMax;
                            
                            if (intelligence == 0) {
                                isRobotPart = playerInfo.isRobot ? 2 : 0;
                            }
                            
                            float value = disPart + isRobotPart + hpPart;
                            if (maxValue < value) {
                                maxValue = value;
                                attackTarget = true;
                                targetEnt = player;
                            }
                        }
                    }
                }
            }
            
            // Hated players win: the highest hate value is chosen, with ties keeping the earlier
            // entry.
            if (hatePlayers.Count > 0) {
                float max = 0;
                Player p = null;
                for (int i = 0; i < hatePlayers.Count; i++) {
                    if(hatePlayers[i].hateValue > max) {
                        max = hatePlayers[i].hateValue;
                        p = hatePlayers[i].player;
                    }
                }
                attackTarget = true;
                targetEnt = p;
                return;
            }
                
            
            // These heroes first look for their own pickups nearby.
            if (hero == Hero.Orc) {
                targetEnt = ai.searchEntity<StuffItem>(5, new string[]{"orc_arrowItem"}, null, true);
                attackTarget = false;
                if (targetEnt) {
                    return;
                }
            } else if (hero == Hero.Princess) {
                targetEnt = ai.searchEntity<StuffItem>(2, new string[]{"princess_arrowItem"}, null, true);
                attackTarget = false;
                if (targetEnt) {
                    return;
                }
            } else if (hero == Hero.Profiteer) {
                targetEnt = ai.searchEntity<StuffItem>(5, new string[]{"coin"} , null, true);
                attackTarget = false;
                if (targetEnt) {
                    return;
                }
            }
            
            // Loitering widens the pickup range from 5 to 20 and the box range from 3 to 8.
            float searchRange = 5;
            float storageBoxSearchRange = 3;
            if (isLoiter) {
                searchRange = 20;
                storageBoxSearchRange = 8;
            }

            // Any pickup except the listed kinds, which are hero-specific or left out.
            targetEnt = ai.searchEntity<StuffItem>(searchRange, null, new string[]{
                "coin",
                "orc_arrowItem",
                "princess_arrowItem",
                "wolf_bloodBallItem",
                "lightningDot",
                "fireDot",
                "iceDot"
            }, true);
            attackTarget = false;
            if (targetEnt) {
                return;
            }
            
            targetEnt = ai.searchEntity<StorageBox>(storageBoxSearchRange, null, null, true);
            attackTarget = true;
            if (targetEnt) {
                return;
            }

            if (!isLoiter) {
                // In boss-score mode, a boss within 20 units is preferred over players.
                if (myGame.ruleModule.levelData.rankType == RankType.bossScore) {
                    targetEnt = ai.searchEntity<Boss>(20, null, null, true);
                    attackTarget = true;
                    if (targetEnt) {
                        return;
                    }
                }
                
                // The general player score is (20 − distance) × 0.6 + (activePlayerCount − rank) +
                // human bonus + missing hp fraction. Distance weighs less here than in the
                // champion case, and a player at rank 1 out of 4 active players gets +3.
                float maxValue = -10000;
                if (myGame.playerInfos != null) {
                    foreach (PlayerInfo playerInfo in myGame.playerInfos) {
                        Player player = playerInfo.ent;
                        if (player == null) {
                            continue;
                        }
                        if (player == this) {
                            continue;
                        }
                        if (player.isDead) {
                            continue;
                        }
                        float disPart = (20 - distance(this, player)) * 0.6f;
                        float rankPart = myGame.activePlayerCount - player.rank;
                        float isRobotPart = playerInfo.isRobot ? 0 : 2;
                        float hpPart = 1f - player.hp / player.hpMax;
                        
                        if (intelligence == 0) {
                            isRobotPart = playerInfo.isRobot ? 2 : 0;
                        }
                    
                        float value = disPart + rankPart + isRobotPart + hpPart;
                        if (maxValue < value) {
                            maxValue = value;
                            attackTarget = true;
                            targetEnt = player;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws the champion's last predicted attack line: red from where the prediction was made,
    /// blue from the current position.
    /// </summary>
    void OnDrawGizmos() {
        if (Camera.current == Camera.main && tempAttackPos != Vector2.zero) {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(tempCurrPos, tempAttackPos);
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(pos, tempAttackPos);
        }
    }

    public Vector2 tempCurrPos;
    public Vector2 tempAttackPos;

    /// <summary>
    /// Shows a random emotion from the table with the given probability, 1 second later, unless
    /// controls are locked. A chance of 1 passes for any roll up to 1.
    /// </summary>
    void robotShowEmotion(byte[] emotions, float chance = 1) {
        if (isLockControl) {
            return;
        }
        float r = MyUtility.random(0.0f, 1f);
        if (chance >= r) {
            int emoIndex = MyUtility.random(0, emotions.Length);
            invoke(() => {
                showEmotion(emotions[emoIndex]);
            }, 1);
        }
    }
    
    void UNetVersion() {}

    /// <summary>
    /// The robot adds no data of its own, so it reports whatever the base class wrote.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
        bool flag = false;
        bool baseWriteBool = base.OnSerialize(writer, forceAll);

        return flag || baseWriteBool;
    }
    
    public override void OnDeserialize(NetworkReader reader, bool initialState) {
        base.OnDeserialize(reader, initialState);
    }
}
