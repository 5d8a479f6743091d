/*
 * Runs the networked player character on top of Creature. Each frame, update ticks satiety, the
 * revival countdown, the magnet and surround-buff area, footprints, lava, fragment defense, bush
 * state, floor speed, hero value and damage stacks. Authoritative changes go one of two ways.
 * Client requests go through [Command] methods that run on the server. Server results reach every
 * client through [ClientRpc] methods. So most public methods are thin wrappers around a Cmd_ or
 * Rpc_ call. Combat hooks first run the Creature base logic and then hand the event to heroSub,
 * mostly only on the server. The held fragment list and money are owned by the server and pushed
 * to clients as whole values.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using System.Linq;

[IgnoreBaseField("deadDropItemList")]
public class Player : Creature {
    /// <summary>
    /// Set to revivalTime in onDead. updateRevival lowers it by one for each full second while it
    /// is at least 1 and reports every new value through onRevivalTimeShowAct.
    /// </summary>
    protected float revivalTimeCount;            // 死亡後復活剩餘秒數(僅適用現在值大於1.0時)
    /// <summary>
    /// Collects frame time up to one second, then goes back to 0 each time revivalTimeCount is
    /// lowered.
    /// </summary>
    protected float revivalTimeAlarm;                // 死亡後復活警示器

    public int playerIndex;

    public PlayerInfo playerInfo;
    public Hero hero;
    public HeroData heroData;
    protected bool isMovingBack;                                     // 是否後退控制
    /// <summary>
    /// start sets this to 90% of movingSpeed, so a movingSpeed of 5 gives 4.5. moveBackSpeedTemp
    /// keeps the unscaled 5.
    /// </summary>
    protected float moveBackSpeed;                                     // 後退控制速度
    protected float moveBackSpeedTemp;                                     // 後退控制速度暫存
    public Storage storage;                                     // 物品儲存器模組
    /// <summary>
    /// Starts out equal to vision in start.
    /// </summary>
    public float currVision;
    public bool isRobot;                                           // 是否為Bot
    public SkillData mainSkill;                                // 主技能
    public SkillData spSkill;                                  // 法術技能
    protected bool doDropEquip;                    // 進行過掉落後裝備
    public bool isGhost;                                        // 是否處於鬼魂狀態
    public bool isHiding;                                          // 是否被隱藏
    public Action onGhostAct;                             // 除穿後觸發事件
    public Action onLiftsAct;                             // 垂直上昇浮空觸發事件
    public Action<float> onRevivalTimeShowAct;                             // 復活倒數時間
    protected float liftsPosYOrigin;                             // 垂直上昇浮空原始Y座標
    /// <summary>
    /// Vertical offset taken away from liftsPosYOrigin each frame while isLiftsOn. It grows toward
    /// liftsAddSpeedMax and is then held there.
    /// </summary>
    public float liftsPosY;                             // 垂直上昇浮空Y座標
    protected bool isLiftsOn;                             // 是否執行垂直上昇浮空中
    protected float liftsAddSpeed;                             // 垂直上昇速度
    /// <summary>
    /// Used both as the starting lift speed in doLifts and as the cap on liftsPosY in update.
    /// </summary>
    protected float liftsAddSpeedMax = 1.1f;                             // 垂直上昇最高速度
    public bool deadInDark;                             // 於黑暗中死亡

    public HeroSubModule heroSub;                               // 人物特殊能力子模組
    public Func<bool> onLevelUp;                               // 等級提升觸發事件
    /// <summary>
    /// The server is the authority for this list. On clients it is overwritten as a whole by
    /// Rpc_syncHeroFragment, so it should only be edited on the server and then followed by
    /// syncHeroFragment.
    /// </summary>
    public List<short> heroFragList = new List<short>();        // 機關碎片寶石清單 内含碎片索引值
    /// <summary>
    /// Holds one entry per damaged enemy player, used by onHit to add up damage inside a 5-second
    /// window that restarts on every hit.
    /// </summary>
    public List<DamageStackData> damageStackDataList = new List<DamageStackData>();

    /// <summary>
    /// Backing value for heroValue. It is written only through the clamping heroValue setter.
    /// </summary>
    byte _heroValue;
    /// <summary>
    /// Copied from heroData in Rpc_setHeroIndex and used by the heroValue setter as its upper
    /// bound.
    /// </summary>
    public byte heroValueMax;                                   // 英雄值最大值

    public bool isInLava;                                           // 是否在熔岩上

    public int money;                                               // 玩家金錢

    /// <summary>
    /// Gathers frame time in updateRim. Each time it passes surroundBuffRate, one round of surround
    /// buffs is applied and the rate is taken away, so the leftover carries into the next interval.
    /// </summary>
    public float surroundBuffTimer;                                 // 周圍施加Buff的計時器

    [ShowInInspector("coll")]
    public ColliderListener coll;                                   // 碰撞器監聽器

    /// <summary>
    /// Set from ruleModule.gameTime in onDead.
    /// </summary>
    public float deadTime;                                          // 上次死亡時間
    /// <summary>
    /// Goes down by one on every death and up by one for each kill of a different player.
    /// </summary>
    public float killScore;                                         // 擊殺積分
    /// <summary>
    /// Read through bossScore only when the bossAward_challenge buff is present, and clamped to
    /// 0..10000 by its setter.
    /// </summary>
    public float _bossScore;
    [ShowInInspector("HP回復率")]
    public float hpReduceRate = 1;                              // HP回復率
    public float vision = 1f;                                        // 視野
    public bool isInBush;                                           // 是否在草叢中
    /// <summary>
    /// Grid cell (position rounded to whole numbers) where the last footprint check ran. A
    /// footprint or smoke is made only when the cell changes.
    /// </summary>
    public Vector2 printLastPos;                            // 腳印上次所在位置
    /// <summary>
    /// Regenerates at 3 per second up to heroFragmentDefMax. Non-DOT damage lowers it on the
    /// server, and reaching 0 makes the player drop a fragment.
    /// </summary>
    public float heroFragmentDef;                               // 寶石碎片防禦值
    [ShowInInspector("碎片防禦值")]
    public float heroFragmentDefMax;                               // 寶石碎片防禦值最大値
    [SyncVar]
    public bool outOfWallStealth;                               // 是否在牆中隱身
    /// <summary>
    /// Plain get/set over the synced field, with no extra logic.
    /// </summary>
    public bool NetworkoutOfWallStealth { set { outOfWallStealth = value; } get { return outOfWallStealth; } }
    public int rank;                                                // 軍階
    public int soulAccLevel;                                        // 玩家Buff屬性_段數等級
    /// <summary>
    /// Gate that allows only one delayed wall check at a time. It is closed when invokeOutOfWall is
    /// scheduled and reopened when that check ends.
    /// </summary>
    bool checkOutOfWall = true;                                         // 確認是否在牆內
    public Altar altar;                                             // 祭壇
    /// <summary>
    /// Counts deaths and grows the extra revival time in lastRound levels (3 seconds per death, at
    /// most 18).
    /// </summary>
    public int roundDeadCount;                                      // 該轉死亡次數
    public RoundResult playerResults;                               // 各局數字
    public bool hasShowAboutSpTip;                                  // 是否展示過瀕死提示
    /// <summary>
    /// The sp value from the previous updateSatiety pass. The hunger buffs change only when sp
    /// crosses 15 or 1 between this value and the current one.
    /// </summary>
    float lastSp;                                                   // 上次行走飽食度
    /// <summary>
    /// While true, doSkillCost spends nothing, and turning it on through Cmd_setNCNC also clears
    /// scroll and spell cooldowns.
    /// </summary>
    [SyncVar]
    public bool ncnc;                                               // 無Cost無CD

    public bool isLiftReady;                                        // 升空作戰準備完成

    public Action<Vector2> onHurtedEffectAct;                       // 受傷特效事件
    public Action onAwardEffectAct;                                 // 傷害特效事件
    public Action<int> onAddBossScore;                                 // 增加BOSS積分
    public Action<int> onAwardAct;                                  // 獲得獎勵
    public Action onBatEnd;                                         // 比賽結束

    float heroValueAddRate;                                            // 英雄値每次增減間隔時間
    float heroValueAddTime;                                            // 英雄値增減計時器
    int heroValueAddValue;                                              // 英雄値增減値(1或-1)
    /// <summary>
    /// Stores a signed per-second rate shifted up by 128 so it fits in a byte: +3 is stored as 131,
    /// -2 as 126 and 0 as 128.
    /// </summary>
    byte heroValueAddPerSec;                                            // 英雄値每秒增減次數(-127~+127)(用加法器處理)

    HurtScreenHint hurtScreenHint;

    /// <summary>
    /// The GameObject layer saved in awake. onRevival restores it.
    /// </summary>
    int _layer;

    /// <summary>
    /// Adds the Storage and HeroSubModule components and registers them through addSub. Much of the
    /// later code reaches them through the storage and heroSub fields.
    /// </summary>
    protected override void awake() {
        base.awake();

        storage = gameObject.AddComponent<Storage>();
        addSub(storage);

        heroSub = gameObject.AddComponent<HeroSubModule>();
        addSub(heroSub);

        if (coll) {
            coll.type = typeof(Creature);
        }
        // Saved here, before anything can change the layer, so that onRevival can put back the
        // starting value.
        _layer = gameObject.layer;

        isImportant = true;
    }

    protected override void start() {
        base.start();
        // Every player starts at half satiety, which falls in the normal 20–60 drain band of
        // updateSatiety.
        sp = spMax * 0.5f;
        moveBackSpeed = movingSpeed * 0.9f;
        moveBackSpeedTemp = movingSpeed;
        currVision = vision;
        // updateLava_rate is scheduled only when lavaBuffRate is positive. With a rate of 0,
        // updateLava adds and removes the lava buff on entering and leaving lava instead.
        if (data.lavaBuffRate > 0) {
            invoke(updateLava_rate, 0, data.lavaBuffRate);
        }

        // The stuck-in-wall check is scheduled only on the server, which owns teleports and the
        // outOfWallStealth sync variable.
        if (isServer) {
            invoke(updateOutOfWall, 0, 1);
        }

        // Kept for onHurt, which passes damage to it only for the locally controlled player.
        hurtScreenHint = ui.getUI<HurtScreenHint>();
    }

    protected override void update() {
        base.update();

        updateSatiety();    // 飽食度更新

        updateRevival();        // 復活時間更新

        updateRim();            // 圍繞效果范圍
        updateFootprint();      // 腳印更新
        updateLava();

        updateHeroFragDef();
        updateInBushState();

        updateFloorSpeed();
        updateHeroValueAdd();
        updataDamageStackList();

        // An eased rise. While below the cap, the offset grows by deltaTime times speed, and speed
        // then shrinks by deltaTime times itself. At 60 fps the first frame adds about 0.018 and
        // drops the speed from 1.1 to about 1.08.
        if (isLiftsOn) {
            if (liftsPosY < liftsAddSpeedMax) {
                liftsPosY += Time.deltaTime * liftsAddSpeed;
                liftsAddSpeed -= Time.deltaTime * liftsAddSpeed;   // 越來越慢
            } else {
                liftsPosY = liftsAddSpeedMax;
            }
            // Overwrites the vertical position every frame while lifting, so other vertical
            // movement has no effect until doLifts' 3-second timer turns isLiftsOn off.
            pos = new Vector2(pos.x, liftsPosYOrigin - liftsPosY);
        }
    }

    /// <summary>
    /// 觸發祭壇
    /// </summary>
    public void triggerAltar() {
        Cmd_triggerAltar();
    }
    [Command]
    void Cmd_triggerAltar() {
        // Runs on the server. The altar is triggered only when one is assigned and the player
        // holds at least one fragment.
        if (altar != null && heroFragList.Count > 0) {
            altar.trigger(this);
        }
    }

    /// <summary>
    /// 更新機關碎片寶石防禦值
    /// </summary>
    void updateHeroFragDef() {
        // Grows 3 points per second, so refilling from 0 to a maximum of 30 takes 10 seconds.
        heroFragmentDef += 3f * Time.deltaTime;
        if (heroFragmentDef > heroFragmentDefMax) {
            heroFragmentDef = heroFragmentDefMax;
        }
    }

    /// <summary>
    /// 更新草叢中狀態
    /// </summary>
    void updateInBushState() {
        // Reset every frame and then set by scanning all entities, so leaving the 0.65 range of
        // every bush Trap clears it on the next frame.
        isInBush = false;
        foreach (var ent in myGame.world.allEntList) {
            Trap tap = ent as Trap;
            if (tap && tap.isBush && distance(this, ent, DisCompare.Less, 0.65f)) {
                isInBush = true;
                break;
            }
        }
    }

    /// <summary>
    /// 更新所在地板速度誤差計算
    /// </summary>
    void updateFloorSpeed() {
        ushort tile = myGame.mapModule.getTile(pos);
        // Only the top floor layer of the tile decides the speed modifiers.
        tile = Map.getTopFloor(tile);

        // Tiles 32, 16 and 8 share the same multipliers. Any other tile resets both to 1, so
        // stepping off a special floor returns to normal on the next frame.
        if (tile == 32) {          // 加速地板
            lineDragMagni = 1.25f;
            moveForceMagni = 1;
        } else if (tile == 16) { // 加速地板
            lineDragMagni = 1.25f;
            moveForceMagni = 1;
        } else if (tile == 8) { // 加速地板
            lineDragMagni = 1.25f;
            moveForceMagni = 1;
        } else if (tile == 4) { // 減速地板
            lineDragMagni = 0.75f;
            moveForceMagni = 0.75f;
        } else {
            lineDragMagni = 1;
            moveForceMagni = 1;
        }
    }

    void updateLava() {
        ushort tile = myGame.mapModule.getTile(pos);

        bool nLava = Map.isLava(tile);

        // Acts only when the lava state changes, so the default buff is added once on entry and
        // removed once on exit rather than every frame.
        if (nLava != isInLava) {      //如果與上次迴圈狀態不同
            isInLava = nLava;

            // 如果熔岩傷害比率是0也沒預設熔岩buff時進行這個
            if (data.lavaBuffRate == 0 && !string.IsNullOrEmpty(data.defaultLavaBuffID) && isServer) {      // 如果掉進或跳出熔岩
                if (isInLava) {
                    Buff buff;
                    buff = myGame.buffModule.createBuff(data.defaultLavaBuffID, null);
                    addBuff(buff);
                } else {
                    removeBuff(data.defaultLavaBuffID);
                }
            }
        }
    }

    /// <summary>
    /// Once the player is alive and on a wall tile, one delayed re-check is scheduled and the gate
    /// is closed so later calls do not stack more checks.
    /// </summary>
    protected void updateOutOfWall() {
        if (!isDead) {
            ushort tile = myGame.mapModule.getTile(pos);

            bool nWall = Map.isWall(tile);

            if (checkOutOfWall && nWall) {
                invoke(invokeOutOfWall, 1, 0);
                checkOutOfWall = false;
            }
        }

    }
    /// <summary>
    /// Checks the tile again after the delay. If the player is still in a wall, they are hidden for
    /// 1.5 seconds and moved to a safe position half a second later. The gate stays closed until
    /// that move has run.
    /// </summary>
    void invokeOutOfWall() {
        ushort tile = myGame.mapModule.getTile(pos);
        bool nWall = Map.isWall(tile);
        if (nWall) {
            teleportHide(1.5f, true);
            invoke(() => {
                flyToSafePos(false);
                checkOutOfWall = true;
            }, 0.5f);
        } else {
            checkOutOfWall = true;
        }
    }

    /// <summary>
    /// Adds a new lava buff on each run while the player stands on lava, on the server only.
    /// </summary>
    void updateLava_rate() {
        if (isInLava && isServer && !string.IsNullOrEmpty(data.defaultLavaBuffID)) {
            Buff buff;
            buff = myGame.buffModule.createBuff(data.defaultLavaBuffID, null);
            addBuff(buff);
        }
    }

    /// <summary>
    /// Starting from revivalTime 5, the values 4, 3, 2, 1 and 0 are reported one second apart, and
    /// then counting stops. A start of 5.5 would stop at 0.5.
    /// </summary>
    void updateRevival() {
        if (revivalTimeCount >= 1f) {
            revivalTimeAlarm += Time.deltaTime;
            if (revivalTimeAlarm >= 1) {
                revivalTimeCount -= 1;
                revivalTimeAlarm = 0;
                if (onRevivalTimeShowAct != null) {
                    onRevivalTimeShowAct(revivalTimeCount);
                }
            }
        }
    }

    /*===================================
       * 行動
       ===================================*/
    protected void updateSatiety() {           // 取得與更新現在飽食値依且與移動速度誤差計算

        // Nothing is drained while control is locked or the player is dead. When stopDamage is
        // set, the return also skips the lastSp update and the tutorial tip check below.
        if (!myGame.isLockControl && !isDead) {
            if (myGame.ruleModule.stopDamage) {
                return;
            }

            // 若sp低於20時改為低速flood損失，其他則高速flood(暫訂)
            if (sp <= 20) {
                sp -= spReduceRate * 0.5f * buffSub.spSpendMagni * Time.deltaTime;
            } else if (sp >= 60) {
                sp -= spReduceRate * 2f * buffSub.spSpendMagni * Time.deltaTime;
            } else {
                sp -= spReduceRate * buffSub.spSpendMagni * Time.deltaTime;
            }

            // A non-empty mpReduceRate is read by band (above 60, above 20, otherwise) at indexes
            // 0, 1 and 2. The value is added to mp per second.
            float reduceMp = 0;
            if (mpReduceRate.Length > 0) {
                if (sp > 60) {
                    reduceMp = mpReduceRate[0];
                } else if (sp > 20) {
                    reduceMp = mpReduceRate[1];
                } else {
                    reduceMp = mpReduceRate[2];
                }
            }

            // 判斷mp
            mp += reduceMp * Time.deltaTime;

            // 判斷hp
            if (sp > 60) {
                hp += hpReduceRate * Time.deltaTime;
            } else if (sp > 20) {
                hp += hpReduceRate * 0.5f * Time.deltaTime;
            }

            if (isServer) {
                // Rising back through 15 removes both hunger buffs.
                if (lastSp < 15f && sp >= 15f) {     //如果由微弱飽和狀態改為基本飽和狀態
                    if (hasBuff("sys_hungryExhaustLight")) {
                        removeBuff("sys_hungryExhaustLight");
                    }
                    if (hasBuff("sys_hungryExhaustHeavy")) {
                        removeBuff("sys_hungryExhaustHeavy");
                    }
                } else if ((lastSp >= 15f || lastSp < 1f) && sp >= 1f && sp < 15f) {      //如果正常飽食度狀態改為微弱飽和狀態時,或是極度飢餓狀態改為微弱飽和狀態
                    if (hasBuff("sys_hungryExhaustHeavy")) {
                        removeBuff("sys_hungryExhaustHeavy");
                    }
                    if (!hasBuff("sys_hungryExhaustLight")) {
                        Buff buff;
                        buff = myGame.buffModule.createBuff("sys_hungryExhaustLight", null);
                        addBuff(buff);
                    }
                } else if (lastSp >= 1f && sp < 1f) {       //如果正常飽食度or微弱飽食度狀態改為極度飢餓狀態時
                    if (hasBuff("sys_hungryExhaustLight") && hero != Hero.Assassin) {
                        removeBuff("sys_hungryExhaustLight");
                    }
                    if (!hasBuff("sys_hungryExhaustHeavy")) {
                        Buff buff = myGame.buffModule.createBuff("sys_hungryExhaustHeavy", null);
                        if (hero == Hero.Assassin) {
                            buff = myGame.buffModule.createBuff("sys_hungryExhaustLight", null);
                        }
                        addBuff(buff);
                    }
                }
            }
            // Saved after the buff transitions so the next pass compares against this frame's
            // value.
            lastSp = sp;
        }

        // The storage tip shows once when sp drops below the tutorial limit, and is re-armed when
        // sp recovers. This applies only to the local player outside tutor mode and below the tip
        // level limit.
        if (isSelf && myApp.gameMode != GameMode.tutor && myApp.tutorModule.underTipLimitLevel()) {
            if (sp < TutorModule.teachTipLimitSP) {
                if (!hasShowAboutSpTip) {
                    var ui = this.ui.getUI<TutorBobTipUI>();
                    ui.createBobTipSameTime(Vector2.zero, "storageBox", "ui_storage_bobTip02", false);
                    hasShowAboutSpTip = true;
                }
            } else {
                if (hasShowAboutSpTip) {
                    var ui = this.ui.getUI<TutorBobTipUI>();
                    ui.addStringList("ui_storage_bobTip02");
                    hasShowAboutSpTip = false;
                }
            }
        }
    }

    protected override void moving() {
        // Only the local human player reads input. Losing focus or locked control returns before
        // base.moving as well.
        if (isSelf && !isRobot) {
            if (myApp.loseFocus) {
                return;
            }
            if (myGame.isLockControl) {
                return;
            }

            Vector2 dir;

            dir = new Vector2(myApp.input.getAxis("Horizontal"), myApp.input.getAxis("Vertical"));

            // Faces the input direction when there is one. Otherwise it faces the floor point
            // under the cursor, as an unnormalized vector from the player's position.
            if (canRotate()) {
                if (dir != Vector2.zero) {
                    forward = dir.normalized;
                } else {
                    Vector2 cursorPos = myGame.world.raycastFloor();
                    forward = cursorPos - pos;
                }
            }

            moveToDir(dir);
        }

        base.moving();
    }

    protected override bool checkSkillCost(SkillData skill) {
        // Skills with no cost list pass at once, without the base cost check.
        if (skill.costs == null) {
            return true;
        }

        // Each sp cost must be covered by the current sp. Other cost types are left to
        // base.checkSkillCost.
        foreach (var cost in skill.costs) {
            var costType = cost.costType;
            if (costType == SkillCostType.sp) {   // 若消耗飽食值
                if (sp < cost.value) {
                    return false;
                }
            }
        }

        return base.checkSkillCost(skill);
    }

    /// <summary>
    /// Spends nothing when there is no cost list, when ncnc is on, or when roundState is not 0.
    /// base.doSkillCost is skipped in those cases too.
    /// </summary>
    protected override void doSkillCost(SkillData skill) {
        if (skill.costs == null) {
            return;
        }

        if (ncnc) {
            return;
        }

        if (myGame.ruleModule.roundState != 0) {
            return;
        }

        foreach (var cost in skill.costs) {
            var costType = cost.costType;
            switch (costType) {
                case SkillCostType.sp:  // 若消耗飽食值
                    sp -= cost.value;
                    break;
            }
        }

        base.doSkillCost(skill);
    }

    public void scrollCDReset() {
        // Checks three scroll slots. The equipped item's value is used as the skill ID whose
        // cooldown is cancelled.
        for (int i = 0; i < 3; i++) {
            var item = equipBody.getEquip(EquipPart.Scroll, i);
            if (item != null) {
                var skill = data.getSkillData((ushort)item.value);
                cdModule.cancelCDTime(skill);
            }
        }
    }

    public void spSkillCDReset() {
        SkillData skill = spSkill;
        cdModule.cancelCDTime(skill);
    }

    /*===================================
     * 遠端指令
     ===================================*/
    public void setHeroIndex(byte index) {
        Rpc_setHeroIndex(index);
    }
    [ClientRpc]
    void Rpc_setHeroIndex(byte index) {
        heroData = data.heroDataContainer.dataArr[index];
        hero = heroData.hero;
        heroValueMax = heroData.heroValueMax;
        mainSkill = data.getSkillData(heroData.atkSkillName, 0);
        
        // 初次體驗機器人不會復活
        if (isRobot && myApp.gameMode == GameMode.tutor) {
            revivalTime = 999f;
            var skill = data.getSkillData("prisonerTeach_hit", 0);
            mainSkill = skill;
        }

        spSkill = data.getSkillData(heroData.spSkillName, 0);
        walkSoundName = heroData.walkSoundName;
        walkPitchValue = heroData.walkPitchValue;

        // heroSub is set up only on the server, after a 0.2-second delay.
        if (isServer) {
            invoke(() => heroSub.setup(), 0.2f);
        }
    }

    /*===================================
     * 戰鬥
     ===================================*/

    protected override void onGameStart() {
        base.onGameStart();
    }

    protected override void onDoUseSkill(UseSkillRequest request) {
        // The skill has already been handled by the base class. heroSub sees it only on the
        // server.
        base.onDoUseSkill(request);

        if (isServer) {
            heroSub.onUseSkill(request);
        }
    }

    protected override void onEndUseSkill(UseSkillRequest request) {
        base.onEndUseSkill(request);
        if (isServer) {
            heroSub.onEndUseSkill(request);
        }
    }

    /// <summary>
    /// Unlike most hooks, block events reach heroSub on every instance.
    /// </summary>
    public override void onBlock() {
        base.onBlock();
        heroSub.onBlock();
    }

    protected override void onHit(AttackInfo attackInfo, AssetsPoint victim) {
        base.onHit(attackInfo, victim);

        // The camera shakes only for the local attacker, on non-DOT hits against shake-enabled
        // victims within 7.5 units.
        if (isSelf && !attackInfo.isDOT && victim.isTriggerShake) {
            var dis = distance(pos, victim);
            if (dis < 7.5f) {
                shakeCamera(attackInfo.damage);
            }
        }

        // Damage to another player adds up per victim. Once the sum within the 5-second window
        // reaches 40, the attacker earns 22% of it, rounded down. For example, hits of 25 and 20
        // give 45 and an award of 9, and the sum resets to 0.
        if (victim is Player && !victim.isSelf) {
            var p = victim as Player;
            DamageStackData dsd = checkIsDamageStackList(p, attackInfo.damage);
            if (dsd.damage >= 40) {
                int value = Mathf.FloorToInt(dsd.damage * 0.22f);
                dsd.damage = 0;

                if (isSelf) {
                    this.ui.getUI<MoneyPerformUI>().createMoney(value, victim.pos, attackInfo.attackDir);
                    onAwardAct?.Invoke(value);
                    if (p) {
                        p.onAwardEffectAct?.Invoke();
                    }

                    if (myApp.gameMode == GameMode.tutorSoloRobot) {
                        var ui = this.ui.getUI<QuestTipUI>();
                        ui.clearTip();
                        if (!ui.isTipHurtAward) {
                            ui.isTipHurtAward = true;
                            ui.triggerUI("str_tip_hurtHeroAward", -1, true, true, "teachImage_hurtHeroAward");
                        }
                    }

                }
                if (isServer) {
                    playerResults.damageMoney += value;
                }
            }
            // The server counts all damage done to other players, whether or not it produced an
            // award.
            if (isServer) {
                playerResults.damageValue += attackInfo.damage;
            }
        }

        if (isServer && victim is Creature) {
            heroSub.onHit(attackInfo, victim as Creature);
        }

    }

    /// <summary>
    /// The amplitude is the larger of 4 plus a quarter of the power and 2 plus eight times
    /// backbearValue, capped at 18. The duration is the amplitude divided by 20, capped at 0.5.
    /// Power 40 gives amplitude 14 and duration 0.5. Power 10 gives amplitude 6.5 and duration
    /// 0.325.
    /// </summary>
    void shakeCamera(float power, float backbearValue = 0) {
        if (power < 1f) {
            return;
        }

        float backbearMax = 2;

        float dis1 = backbearMax * 2f + (power * 0.25f);
        float dis2 = backbearMax + backbearValue * 8f;
        float disMax = 0;
        if (dis1 > dis2) {
            disMax = dis1;
        } else {
            disMax = dis2;
        }
        if (disMax > 0) {
            if (disMax > 18f) { disMax = 18f; }
            float duration = disMax / 20f;
            if (duration > 0.5f) { duration = 0.5f; }
            myGame.camf.shake(duration, disMax, 0.0125f);
        }
    }

    /// <summary>
    /// heroSub is told after the base pre-hit logic.
    /// </summary>
    protected override void beforeHit(AttackInfo attackInfo, AssetsPoint ap) {
        base.beforeHit(attackInfo, ap);

        heroSub.beforeHit(attackInfo, ap);
    }

    protected override bool beforeHurt(AttackInfo attackInfo) {
        // heroSub sees the attack before the base class decides whether the hurt goes ahead.
        heroSub.beforeHurt(attackInfo);
        return base.beforeHurt(attackInfo);
    }

    protected override void processHurt(AttackInfo attackInfo) {
        // The hurt direction effect fires only for non-DOT damage from active skills.
        if (onHurtedEffectAct != null && !attackInfo.isDOT && attackInfo.skill != null && attackInfo.skill.type == SkillType.active) {
            onHurtedEffectAct(attackInfo.attackDir);
        }

        float prevHp = hp;
        base.processHurt(attackInfo);

        // 如果屍體hp不等於0，且heroSub可復活，hp回復至1(重要雙倍魂玉)
        if (hp == 0 && prevHp > 0 && heroSub.hasLastHp() || hp == 0 && attackInfo.isDOT && !hasBuff("common_lava")) {
            hp = 1;
        }

    }

    protected override void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp) {
        base.onHurt(attackInfo, beforeHp, afterHp);

        // The server lowers fragment defense only for non-DOT damage. At 0 or below, and without
        // the altar shield buff, defense refills and one held fragment is dropped.
        if (isServer && !attackInfo.isDOT) {
            heroFragmentDef -= attackInfo.damage;     // 減少防禦值


            // 如果碎片防禦值小於0時 ，重置碎片防禦值，並給全部玩家1顆碎片
            if (heroFragmentDef <= 0 && !hasBuff(data.defaultAltarShield)) {
                heroFragmentDef = heroFragmentDefMax;
                dropFragment(1);
            }
            heroSub.onHurt(beforeHp, afterHp);
        }

        // Damage from attacks that have an owner counts toward hurtValue.
        if (isServer && attackInfo.owner != null) {
            playerResults.hurtValue += attackInfo.damage;
        }

        if (isSelf && !attackInfo.isDOT) {
            hurtScreenHint.onHurt(attackInfo.damage);
        }

        // While this player has bossAward_summoner, the attacking player earns half the HP lost,
        // rounded down. Going from 130 to 100 gives 15.
        if (hasBuff("bossAward_summoner")) {
            var owner = attackInfo.owner as Player;

            if (owner) {
                float s = beforeHp - afterHp;
                if (s < 0) {
                    s = 0;
                }
                owner.addBossScore(Mathf.FloorToInt(s * 0.5f));
            }
        }
    }

    public void dropFragment(int count) {
        // Does nothing while altarState is 1 or no fragments are held.
        if (myGame.ruleModule.altarState == 1) {
            return;
        }

        if (heroFragList.Count > 0) {
            for (int i = 0; i < count; i++) {
                // Each drop picks a random held fragment. It is removed by value and dropped as a
                // heroFragment item. The list is synced once after the loop.
                int index = MyUtility.random(0, heroFragList.Count);
                short itemValue = heroFragList[index];
                heroFragList.Remove(itemValue);
                var item = myGame.itemModule.create("heroFragment", itemValue);
                dropItem(item, 1, 1, 1);
            }
            syncHeroFragment();
        }
    }

    public void dropAllFragment(bool isCheckAltarState = true) {
        if (isCheckAltarState && myGame.ruleModule.altarState == 1) {
            return;
        }

        if (myGame.ruleModule.levelData == null) {
            return;
        }

        // In noob levels fragments drop within 3 units of the player. Otherwise a safe position is
        // looked up around the map origin. A zero result falls back to the player's position.
        bool isScared = myGame.ruleModule.levelData.rankType == RankType.noob;
        for (int i = 0; i < heroFragList.Count; i++) {
            var item = myGame.itemModule.create("heroFragment", heroFragList[i]);
            Vector2 dropPos;
            if (isScared) {
                dropPos = myGame.mapModule.safePos(pos, 3);
            } else {
                dropPos = myGame.mapModule.safePos(new Vector2(), 0, 10);
            }

            if (dropPos == Vector2.zero) {
                dropPos = pos;
            }
            myGame.itemModule.drop(dropPos, item);
        }

        // The list is cleared and synced only after every fragment has been dropped.
        heroFragList.Clear();
        syncHeroFragment();
    }

    protected override void processCure(byte type, float value, ref float prevValue, ref float currValue) {
        base.processCure(type, value, ref prevValue, ref currValue);

        // Food cures (type 2) raise sp and report the values before and after through the ref
        // parameters.
        if (type == 2) {      // 若吃食物類型
            prevValue = sp;
            sp += value;
            currValue = sp;
        }
    }

    protected override void _processCure(byte type, float prevValue, float currValue) {
        base._processCure(type, prevValue, currValue);

        // Applies the reported sp to this instance. The server adds only positive gains to
        // ateFood.
        if (type == 2) {      // 若吃食物類型
            sp = currValue;
            if (isServer) {
                var dif = currValue - prevValue;
                if (dif > 0) {
                    playerResults.ateFood += dif;
                }
            }
        }
    }

    protected override void onDead() {
        if (isSelf && myApp.gameMode == GameMode.tutorSoloRobot) {
            var ui = this.ui.getUI<QuestTipUI>();
            ui.clearTip();
            if (!ui.isTipRevive) {
                ui.isTipRevive = true;
                ui.triggerUI("str_tip_revive01", -1, true, true, "teachImage_revive01");
            }
        }
        // The tutorial tip runs before base.onDead, and everything else runs after it.
        base.onDead();

        if (isServer) {
            // On death the server drops every fragment regardless of altar state.
            dropAllFragment(false);
        }

        if (isServer) {
            // Five healDot items and five cheese items are dropped where the player died.
            for (int i = 0; i < 5; i++) {
                var item = myGame.itemModule.create("healDot", 0);
                myGame.itemModule.drop(pos, item);
                item = myGame.itemModule.create("cheese", 0);
                myGame.itemModule.drop(pos, item);
            }
            heroSub.onDead();
        }

        // Clears the list on every instance, except while altarState is 1.
        if (myGame.ruleModule.altarState != 1) {
            heroFragList.Clear();
        }
        soulAccLevel = -1;

        if (isServer) {
            playerResults.deathCount++;
        }
        myGame.ruleModule.onPlayerDead(this);
        deadTime = myGame.ruleModule.gameTime;
        killScore--;

        // The countdown starts from the current revivalTime. The lastRound increase below only
        // affects later deaths.
        revivalTimeCount = revivalTime;
        roundDeadCount++;

        // 自訂規則
        if (myGame.ruleModule.levelData.rankType == RankType.lastRound) {
            // Each death adds 3 seconds times the round's death count, capped at 18. Deaths 1, 2
            // and 3 add 3, 6 and 9, so revivalTime grows by 18 in total.
            int dtime = roundDeadCount * 3;
            if (dtime >= 18) {
                dtime = 18;
            }

            revivalTime += dtime;
        }

        if (isServer) {
            // Hero value drops to 0 on every client.
            setHeroValue(0);
        }
    }

    protected override void onKill(AssetsPoint ap) {
        base.onKill(ap);

        if (isServer && ap is Creature) {
            heroSub.onKill(ap as Creature);
        }

        // A kill message shows on every instance. Killing yourself does not raise killScore.
        if (ap is Player) {    //如果kill到玩家
            var p = ap as Player;
            ui.getUI<KillMsgUI>().triggerSetting(this, p);
            if (this != p) {
                killScore++;
            }
            if (isServer) {
                playerResults.killCount++;
            }
            if (isSelf) {
                this.ui.getUI<MoneyPerformUI>().createMoney(0, ap.pos, Vector2.zero);
            }
            // Each player kill adds one attack-soul stack on the server. At 4 or more stacks the
            // level_attackSoulStack buff is removed.
            if (isServer) {
                Buff buff;
                buff = myGame.buffModule.createBuff(data.defaultAttctkSoul, null);
                addBuff(buff);
                soulAccLevel = buffSub.getBuffAcc(data.defaultAttctkSoul);

                if (hasBuff(data.defaultAttctkSoul) && buffSub.getBuffAcc(data.defaultAttctkSoul) >= 4) {
                    removeBuff("level_attackSoulStack");
                }
            }
        }

        if (ap is Jellyfish) {  //如果kill到果凍
            var jf = ap as Jellyfish;
            if (isSelf) {
                if (jf.awardMoneyByKill > 0) {
                    this.ui.getUI<MoneyPerformUI>().createMoney(jf.awardMoneyByKill, ap.pos, Vector2.zero);
                }
            }
            if (isServer) {
                playerResults.jellyMoney += jf.awardMoneyByKill;
                playerResults.killJelly++;
            }

            // soulAccLevel is read before the conversion below.
            if (isServer && !string.IsNullOrEmpty(jf.awardBuff)) {
                Buff buff;
                buff = myGame.buffModule.createBuff(jf.awardBuff, null);
                addBuff(buff);
                soulAccLevel = buffSub.getBuffAcc(data.defaultAttctkSoul);

                // A level_attackSoulStack award turns into an attack-soul stack once enough stacks
                // have built up. At 0 soul stacks, 0 or more level stacks are needed. At 1–2, at
                // least 1. At 3, at least 2. At 4 or more, the level buff is just removed.
                if (jf.awardBuff.Equals("level_attackSoulStack")) {
                    Buff buff2;
                    buff2 = myGame.buffModule.createBuff(data.defaultAttctkSoul, null);
                    if (!hasBuff(data.defaultAttctkSoul)) {
                        removeBuff("level_attackSoulStack");
                        addBuff(buff2);
                    } else {
                        if (buffSub.getBuffAcc(data.defaultAttctkSoul) == 0) {
                            if (buffSub.getBuffAcc("level_attackSoulStack") >= 0) {
                                removeBuff("level_attackSoulStack");
                                addBuff(buff2);
                            }
                        } else if (buffSub.getBuffAcc(data.defaultAttctkSoul) <= 2) {
                            if (buffSub.getBuffAcc("level_attackSoulStack") >= 1) {
                                removeBuff("level_attackSoulStack");
                                addBuff(buff2);
                            }
                        } else if (buffSub.getBuffAcc(data.defaultAttctkSoul) == 3) {
                            if (buffSub.getBuffAcc("level_attackSoulStack") >= 2) {
                                removeBuff("level_attackSoulStack");
                                addBuff(buff2);
                            }
                        } else if (buffSub.getBuffAcc(data.defaultAttctkSoul) >= 4) {
                            removeBuff("level_attackSoulStack");
                        }
                    }
                }
            }
        }

        // Counts opened storage boxes on the server.
        if (ap is StorageBox && isServer) {      //如果打開寶箱
            playerResults.openBox++;
        }

        if (ap is Boss && isSelf) {
            this.ui.getUI<MoneyPerformUI>().createMoney(50, ap.pos, Vector2.zero);
        }

    }

    protected override void onCollideWall() {
        base.onCollideWall();
        if (isSelf && myApp.gameMode == GameMode.tutorSoloRobot) {
            var ui = this.ui.getUI<QuestTipUI>();
            ui.clearTip();
            if (!ui.isTipWallHurt) {
                ui.isTipWallHurt = true;
                ui.triggerUI("str_tip_hurdedWall", -1, true, true, "teachImage_hurdedWall");
            }
        }
    }

    protected override void onRevival() {
        base.onRevival();

        // Protection starts on every instance. The server adds the titanium buff and clears
        // protection on all clients through Rpc_revivalUnLockProtect 2.5 seconds later.
        isRevivalProtect = true;
        if (isServer) {
            Buff buff;
            buff = myGame.buffModule.createBuff("common_revivalTitanium", null);
            addBuff(buff);

            invoke(revivalUnLockProtect, 2.5f);
        }

        // Tutor mode revives at a third of max HP, and every other mode at full HP.
        if (myApp.gameMode == GameMode.tutor) {
            this.hp = hpMax * 0.33f;
        } else {
            this.hp = hpMax;
        }

        // sp is raised to at least 15 so the revived player does not start in the lowest hunger
        // band.
        if (this.sp <= 15) {
            this.sp = 15;
        }

        // Puts back the layer saved in awake and leaves ghost state.
        gameObject.layer = _layer;
        isGhost = false;

        if (isServer) {
            MapLevelData mData = myGame.ruleModule.levelData;
            if (mData != null) {
                // Where the player reappears depends on the level: at the startPoint entity when
                // one exists, or at a random safe position. Both run on the server.
                if (mData.revivalPos == RevivalPos.startPoint) {
                    // 傳送至初始位置
                    Entity ent = myGame.world.getEntity("startPoint");
                    if (ent != null) {
                        flyTo(ent.pos);
                    }
                } else if (mData.revivalPos == RevivalPos.random) {
                    // 傳送至亂數位置
                    flyToSafePos();
                }
            }
        }

        if (isServer) {
            outOfWallStealth = false;
        }
    }

    public void revivalUnLockProtect() { //訂時執行解除無敵狀態
        Rpc_revivalUnLockProtect();
    }
    [ClientRpc]
    void Rpc_revivalUnLockProtect() {
        isRevivalProtect = false;
    }

    /// <summary>
    /// 獲得機關寶石碎片
    /// </summary>
    public void onGetHeroFragment(ItemInfo item) {
        // Only the server changes the fragment list. It then syncs the list and records this
        // player as the fragment's owner.
        if (isNotServer) {
            return;
        }

        heroFragList.Add(item.value);
        syncHeroFragment();
        myGame.ruleModule.setHeroFragmentOwner(item.value, this);
    }

    void syncHeroFragment() {
        Rpc_syncHeroFragment(heroFragList.ToArray());
    }
    [ClientRpc]
    void Rpc_syncHeroFragment(short[] fragList) {
        // The server skips this because its own list is the source of the sent array.
        if (!isServer) {
            heroFragList.Clear();
            heroFragList.AddRange(fragList);
        }
    }

    /// <summary>
    /// 獲得英雄物品
    /// </summary>
    public void onGetHeroItem(ItemInfo item) {
        // Only the server sends the item, and every client's heroSub then handles it.
        if (isServer) {
            Rpc_onGetHeroItem(item);
        }
    }
    [ClientRpc]
    void Rpc_onGetHeroItem(ItemInfo item) {
        heroSub.onGetHeroItem(item);
    }

    /// <summary>
    /// 獲得物品
    /// </summary>
    public void addItem(ItemInfo item, bool allowDrop = true) {
        // When storage.add returns true and allowDrop is set, the same item is dropped on the
        // ground.
        if (storage.add(item) && allowDrop) {
            dropItem(item, 1, 1, 1);
        }
    }

    /// <summary>
    /// 減少物品
    /// </summary>
    public void reduceItem(string kindID) {
        // Calls storage.get with the kind ID and does not use its return value.
        storage.get(kindID);
    }

    public override bool canMove() {
        // Ghosts can always move and turn, whatever the base restrictions.
        if (isGhost) {
            return true;
        }
        return base.canMove();
    }

    public override bool canRotate() {
        if (isGhost) {
            return true;
        }

        // Turning is locked while the attack knockback state is active.
        if (isAttackBack) {        // 如果技能後退狀態要停止控制方向
            return false;
        }

        return base.canRotate();
    }

    public void fix() {
        Cmd_fix();
    }
    [Command]
    void Cmd_fix() {
        // The server sends the flag reset to every client first, then runs revival on the server.
        Rpc_fix();
        revival();
    }
    [ClientRpc]
    void Rpc_fix() {
        isDead = false;
        isActing = false;
        isBlocking = false;
    }

    public void setNCNC(bool b) {
        Cmd_setNCNC(b);
    }
    [Command]
    void Cmd_setNCNC(bool b) {
        ncnc = b;

        // Turning ncnc on also clears scroll and spell cooldowns. Turning it off clears nothing.
        if (ncnc) {
            scrollCDReset();
            spSkillCDReset();
        }
    }

    void updateRim() {
        if (!coll) {
            return;
        }

        if (isDead) {
            return;
        }

        // The listener radius is the larger of the magnet and surround ranges, so one collider
        // serves both effects.
        coll.size = Mathf.Max(buffSub.magnetRange, buffSub.surroundBuffRange);

        bool magnetActive = (buffSub.magnetRange > 0) && (buffSub.magnetForce > 0);     // 開啟黑洞條件範圍
        bool surroundActive = (!string.IsNullOrEmpty(buffSub.surroundBuff)) && buffSub.surroundBuffRange > 0 && buffSub.surroundBuffRate > 0;     // 開啟Buff範圍條件範圍

        // The surround effect fires at most once per surroundBuffRate seconds. A rate of 0.5
        // applies buffs on the frame the timer passes 0.5 and keeps the remainder.
        if (surroundActive) {
            surroundBuffTimer += Time.deltaTime;
            if (surroundBuffTimer >= buffSub.surroundBuffRate) {
                surroundBuffTimer -= buffSub.surroundBuffRate;
            } else {
                surroundActive = false;
            }
        }

        for (int i = 0; i < coll.list.Count; i++) {     //從列表中指定傷害對象
            var ot = coll.list[i] as Creature;
            if (ot == this) {
                continue;
            } else if (ot == null) {
                coll.list.Remove(coll.list[i]);
            } else {
                // Only creatures owned by this instance are pulled, toward this player's position,
                // by magnetForce.
                if (ot.isMine && magnetActive && distance(this, ot, DisCompare.Less, buffSub.magnetRange) && !isDead) {   // 如果有磁力誘導Buff條件下接觸，並且不是死亡狀態
                    ot.inBlackHole(pos, buffSub.magnetForce);     //進入黑洞狀態
                }

                // The surround buff is created on the server with this player as its source and
                // its configured stack values, then added to each creature in range.
                if (isServer && surroundActive && distance(this, ot, DisCompare.Less, buffSub.surroundBuffRange)) {  // 如果有周圍傷害Buff條件下接觸/區域Buff及範圍解除判定
                    Buff buff = myGame.buffModule.createBuff(buffSub.surroundBuff, this, buffSub.surroundBuffAcc, buffSub.surroundBuffAccLimit);
                    ot.addBuff(buff);
                }
            }
        }
    }

    void updateFootprint() {
        // Footprints are checked per whole-number cell, so they appear at most once per cell
        // change.
        Vector2 currentPos = new Vector2(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y));

        if (printLastPos != currentPos && !isStopped) {
            // Smoke takes priority over footprints and is left at the current position unless the
            // player is in a bush. Footprints mark the previous cell.
            if (buffSub.hasSmokeBuff) {
                if (!isInBush) {
                    myGame.footprintModule.createSmoke(this, pos, buffSub.smokeBuffAcc);
                }
            } else {
                if (!string.IsNullOrEmpty(buffSub.footprintName)) {
                    myGame.footprintModule.createFootprint(this, printLastPos, buffSub.footprintName, buffSub.footprintLevel, null);
                }
            }
        }
        printLastPos = currentPos;
    }

    protected override void onFlyTo(Vector2 targetPos, bool cameraFollow) {
        base.onFlyTo(targetPos, cameraFollow);

        // Resets the last cell after a teleport so no footprint is left at the old position.
        printLastPos = new Vector2(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y));   // 記住腳印上次的座標
    }

    /// <summary>
    /// 清空手上寶石
    /// </summary>
    public void clearHeroFrag() {
        heroFragList.Clear();
        syncHeroFragment();
    }

    /// <summary>
    /// 比賽結束
    /// </summary>
    public void endBat() {
        Rpc_endBat();
    }
    [ClientRpc]
    void Rpc_endBat() {
        if (onBatEnd != null) {
            onBatEnd();
        }
    }

    /// <summary>
    /// 設置英雄值
    /// </summary>
    public void setHeroValue(int value) {
        // The value is cast to a byte before the heroValue setter clamps it to heroValueMax.
        // Clients get the same byte.
        heroValue = (byte)value;

        Rpc_setHeroValue((byte)value);
    }
    [ClientRpc]
    void Rpc_setHeroValue(byte value) {
        heroValue = value;
    }

    /// <summary>
    /// 增加玩家金錢
    /// </summary>
    public void addMoney(Int32 addValue, bool broadcast = true) {
        if (addValue == 0) {
            return;
        }

        // Money 100 plus 25 gives 125. The broadcast path sends that total to every client. The
        // other path asks the server to add the 25 itself.
        Int32 newValue = money + addValue;

        if (broadcast) {
            Rpc_setMoney((ushort)newValue);
        } else {
            Cmd_addMoney((short)addValue);
        }
    }
    [Command]
    void Cmd_addMoney(short addValue) {
        // The server applies the change to its own money at once, then sends the new total to
        // every client.
        int newValue = money + addValue;
        money = newValue;        // 暫時錯誤更新, Rpc播放時會做錯誤滑動
        Rpc_setMoney((ushort)newValue);
    }

    /// <summary>
    /// 設置玩家金錢
    /// </summary>
    public void setMoney(int value) {
        Rpc_setMoney((ushort)value);
    }
    [ClientRpc]
    void Rpc_setMoney(ushort value) {
        money = value;
    }

    /// <summary>
    /// 獲得道具金錢(與伺服器結算相關)
    /// </summary>
    public void getItemMoney(int value) {
        // Item money is counted only while roundState is 0, and only the local player sees the
        // money popup and award event.
        if (myGame.ruleModule.roundState != 0) {
            return;
        }
        playerResults.otherMoney += value;

        Rpc_getItemMoney((ushort)value);
    }
    [ClientRpc]
    void Rpc_getItemMoney(ushort value) {
        int money = value;
        if (isSelf) {
            this.ui.getUI<MoneyPerformUI>().createMoney(money, pos, Vector2.zero);
            onAwardAct?.Invoke(money);
        }
    }

    public void showEmotion(byte index) {
        Cmd_showEmotion(index);
    }
    [Command]
    void Cmd_showEmotion(byte index) {
        // The server relays the emotion index to every client so each one shows it over this
        // player.
        Rpc_showEmotion(index);
    }
    [ClientRpc]
    void Rpc_showEmotion(byte index) {
        var ui = this.ui.getUI<EmotionUI>();
        ui.showEmotion(this, index);
    }

    public void setHeroValueAddRate(int addPerSec) {
        // Out-of-range rates are logged but still sent.
        if (addPerSec >= 127 || addPerSec <= -128) {
            Debug.LogError("超出範圍");
        }
        // Shifted by 128 to match the byte stored in heroValueAddPerSec. The RPC is sent only when
        // the stored rate changes.
        addPerSec += 128;
        if (heroValueAddPerSec != addPerSec) {
            // Sends the current heroValue along with the rate so clients restart from the same
            // value and a zeroed timer.
            Rpc_setHeroValueAddRate(heroValue, (byte)addPerSec);
        }
    }
    [ClientRpc]
    void Rpc_setHeroValueAddRate(byte currValue, byte addPerSec) {
        heroValueAddPerSec = addPerSec;
        heroValue = currValue;
        heroValueAddTime = 0;

        // A rate of +4 steps up by one every 0.25 seconds, and a rate of -2 steps down by one
        // every 0.5 seconds. A rate of 0 stops the ticking.
        int addOne = addPerSec - 128;
        if (addOne > 0) {
            heroValueAddRate = 1f / addOne;
            heroValueAddRate = 1f / addOne;
            heroValueAddValue = 1;
        } else if (addOne < 0) {
            heroValueAddRate = 1f / Mathf.Abs(addOne);
            heroValueAddRate = 1f / Mathf.Abs(addOne);
            heroValueAddValue = -1;
        } else {
            heroValueAddRate = 0;
            heroValueAddValue = 0;
        }
    }

    void updateHeroValueAdd() {
        if (heroValueAddValue != 0 && heroValueAddRate > 0) {
            heroValueAddTime += Time.deltaTime;
            // At most one step per frame. The interval is subtracted so any leftover time carries
            // over, and the setter keeps the result within 0 to heroValueMax.
            if (heroValueAddTime >= heroValueAddRate) {
                heroValueAddTime -= heroValueAddRate;
                int currV = heroValue;
                currV += heroValueAddValue;
                if (currV < 0) {
                    currV = 0;
                }
                heroValue = (byte)currV;
            }
        }
    }

    public void setMainSkillLevel(int level) {
        // The requested level is compared before clamping, then clamped to the group's level array
        // and sent so clients pick that entry.
        if (level != mainSkill.level) {
            if (level < 0) {
                level = 0;
            }
            if (level >= mainSkill.group.dataArr.Length) {
                level = mainSkill.group.dataArr.Length - 1;
            }
            Rpc_setMainSkillLevel((byte)level);
        }
    }
    [ClientRpc]
    void Rpc_setMainSkillLevel(byte level) {
        // Picks the level entry from the current skill's group, so the skill line stays the same
        // and only the level changes.
        mainSkill = mainSkill.group.dataArr[level];
    }

    public void setSpSkillLevel(int level) {
        if (level != spSkill.level) {
            if (level < 0) {
                level = 0;
            }
            if (level >= spSkill.group.dataArr.Length) {
                level = spSkill.group.dataArr.Length - 1;
            }
            Rpc_setSpSkillLevel((byte)level);
        }
    }
    [ClientRpc]
    void Rpc_setSpSkillLevel(byte level) {
        spSkill = spSkill.group.dataArr[level];
    }

    public float bossScore {
        get {
            // dragonKiller and summoner always report 10000. challenge reports the stored score.
            // Without any of the three buffs the score is 0.
            if (hasBuff("bossAward_dragonKiller")) {
                return 10000;
            }

            if (hasBuff("bossAward_summoner")) {
                return 10000;
            }

            if (hasBuff("bossAward_challenge")) {
                return _bossScore;
            }

            return 0;
        }
        set {
            // Values above 10000 are stored as 9999, negative values as 0, and exactly 10000 is
            // kept.
            if (value > 10000) {
                _bossScore = 9999;
            } else {
                if (value < 0) {
                    _bossScore = 0;
                } else {
                    _bossScore = value;
                }
            }
        }
    }

    public void addBossScore(int addScore) {
        if (addScore == 0) {
            return;
        }

        if (myGame.ruleModule.stopDamage) {
            return;
        }

        // Adds to the value returned by the getter. With no award buff the getter returns 0, so
        // the stored score becomes just addScore.
        bossScore += addScore;
    }

    void updataDamageStackList() {
        for (int i = 0; i < damageStackDataList.Count; i++) {
            // Lowers each entry's timer by frame time and removes entries that have run out.
            damageStackDataList[i].time -= Time.deltaTime;
            if (damageStackDataList[i].time <= 0) {
                damageStackDataList.Remove(damageStackDataList[i]);
            }
        }
    }
    DamageStackData checkIsDamageStackList(Player victim, float damage) {
        // Victims are matched by reference. A match gets its timer reset to 5 seconds and its
        // damage added. Otherwise a new entry is started.
        foreach (var dsd in damageStackDataList) {
            if (dsd.player == victim) {
                dsd.updataData(damage);
                return dsd;
            }
        }

        DamageStackData ndsd = new DamageStackData(victim, damage);
        damageStackDataList.Add(ndsd);
        return ndsd;

    }

    /// <summary>
    /// Running damage dealt to one victim player, kept for 5 seconds after that victim was last
    /// hit.
    /// </summary>
    public class DamageStackData {
        public Player player;
        public float time;
        public float damage;

        public DamageStackData(Player p, float damage) {
            this.player = p;
            this.time = 5;
            this.damage = damage;
        }

        public void updataData(float damage) {
            time = 5;
            this.damage += damage;
        }
    }

    public byte heroValue {
        get {
            return _heroValue;
        }
        // Private, so outside code changes the value only through setHeroValue and the rate RPCs.
        // Values at or above heroValueMax are clamped to it.
        private set {
            int temp = value;
            if (temp >= heroValueMax) {
                temp = heroValueMax;
            } else if (temp < 0) {
                temp = 0;
            }
            _heroValue = (byte)temp;
        }
    }

    public override bool isVisible {
        get {
            // Ghosts, players in bushes and players stealthed in walls are invisible, whatever the
            // base visibility.
            if (isGhost || isInBush || outOfWallStealth) {
                return false;
            } else {
                return base.isVisible;
            }
        }
    }

    public override bool isHide {
        get {
            // A stealth buff always hides the player. Otherwise the base rule applies.
            if (buffSub.isStealth) {
                return true;
            } else {
                return base.isHide;
            }
        }
    }

    public void doLifts() {
        // Camera following is turned off. The lift runs for 3 seconds, after which the position
        // keeps its last offset.
        myGame.camf.enabled = false;
        liftsPosYOrigin = pos.y;
        liftsPosY = 0;
        isLiftsOn = true;
        liftsAddSpeed = liftsAddSpeedMax;

        invoke(() => {
            isLiftsOn = false;
        }, 3);
    }

    /// <summary>
    /// 購買請求
    /// </summary>
    public void buy(StoreGood good, bool costMoney = true) {
        Cmd_buy(good.index, costMoney);
    }
    [Command]
    void Cmd_buy(ushort goodIndex, bool costMoney) {
        // A result of 0 refreshes the owner's store UI, and any other result is passed to
        // showStoreWarning as a warning code.
        int result = myGame.storeModule.buy(this, goodIndex, costMoney);
        Rpc_buy(result);
    }
    [ClientRpc]
    void Rpc_buy(int result) {
        if (this.hasAuthority) {
            if (result == 0) {
                ui.getUI<StoreUI>().refreshGoodState();
            } else {
                myGame.storeModule.showStoreWarning(result);
            }
        }
    }

    /// <summary>
    /// 升級請求
    /// </summary>
    public void upgrade(StoreGood good, bool costMoney = true) {
        Cmd_upgrade(good.index, costMoney);
    }
    [Command]
    void Cmd_upgrade(ushort goodIndex, bool costMoney) {
        myGame.storeModule.upgrade(this, goodIndex, costMoney);
        Rpc_upgrade();
    }
    [ClientRpc]
    public void Rpc_upgrade() {
        if (this.hasAuthority) {
            ui.getUI<StoreUI>().refreshGoodState();
        }
    }

    /// <summary>
    /// 交換物品(背包↔身上裝備) 請求
    /// </summary>
    public void switchSlot(string dragSpace, int sourceIndex, int targetIndex) {
        Cmd_switchSlot(dragSpace, sourceIndex, targetIndex);
    }
    [Command]
    void Cmd_switchSlot(string dragSpace, int sourceIndex, int targetIndex) {
        // The "bag" space swaps storage slots. Any other value swaps equipped slots.
        if (dragSpace == "bag") {
            storage.switchSlot(sourceIndex, targetIndex);
        } else {
            equipBody.switchSlot(sourceIndex, targetIndex);
        }
    }

    /// <summary>
    /// 賣出物品 請求
    /// </summary>
    public void sell(ItemInfo item) {
        var esArr = equipBody.equipSlotArr;
        // byte.MaxValue marks "not found". The item is matched by reference against equipped
        // slots, and nothing is sent when it is not equipped.
        byte pass = byte.MaxValue;
        for (byte i = 0; i < esArr.Length; i++) {
            if (esArr[i].item == item) {
                pass = i;
                break;
            }
        }

        if (pass < byte.MaxValue) {
            Cmd_sell(pass);
        }
    }
    [Command]
    void Cmd_sell(byte index) {
        myGame.storeModule.sell(this, index);
        Rpc_sell();
    }
    [ClientRpc]
    public void Rpc_sell() {
        if (this.hasAuthority) {
            ui.getUI<StoreUI>().refreshGoodState();
        }
    }
}
