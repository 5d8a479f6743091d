/*
 * Runs a boss fight built around a wind shield and rock cover. On the server, start() adds the
 * shield buffs, casts an opening skill and polls every 0.5 s so the shield stays up while any
 * windBallMinion_Boss exists. think() is a state machine: state 6 starts a long south-facing
 * attack that summons a blade and roar, fires eight wind balls, raises four soilWell rocks at
 * random spots from defendPos and then breaks the wind. At that break, players without a rock's
 * shelter buff are cursed and hurt, and every soilWell and storageBox is destroyed. The ClientRpc
 * methods only drive screen flashes, tips and sounds on each client.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class BossWindDragon : Boss
{
    //森林巨龍專用的巨石守護者實體
    public Minion iceDefender;

    //防禦術式位置
    private List<Vector2> defendPos = new List<Vector2>();

    /// <summary>
    /// 同NetworkBehaviour的OnDeserialize及OnSerialize，
    /// 當有gameobject有放在rpc或是cmd的參數上
    /// </summary>
    #region RPC||CMD

    #endregion

    #region override-unity

    //初始化東西
    protected override void awake()
    {
        base.awake();

    }

    // Use this for initialization
    protected override void start()
    {
        base.start();

        // Buffs, the opening skill and the shield poll run only on the server; clients receive
        // their effects through networking.
        if (isServer)
        {
            //地圖起始Boss身上帶一個沒被攻擊過的防禦罩
            Buff defend = myGame.buffModule.createBuff("boss_commonDefend");
            addBuff(defend);
            //地圖起始Boss帶防禦罩
            Buff actionDefend = myGame.buffModule.createBuff("boss_greenDragonShield");
            addBuff(actionDefend);

            //施放一次起始技能給WindDragon用
            SkillData startSkData = data.getSkillData("boss_greenDragon_shield");
            myGame.battleModule.performNextSkill(this, startSkData, false, false);

            // Uses 0.5 for both timing arguments; checkWindDefend re-adds or removes the shield to
            // match the living wind-ball minions.
            invoke(checkWindDefend, 0.5f, 0.5f);
        }

        // Builds eight candidate rock spots around Map.CENTER: four diagonal corners at ±3 and
        // four points on the axes at ±4, truncated to int. With CENTER (10,10) that gives
        // (7,7),(13,7),(13,13),(7,13),(6,10),(14,10),(10,14),(10,6). This runs on every instance,
        // not only the server.
        int[] xx = new int[8] { (int)(Map.CENTER.x - 3), (int)(Map.CENTER.x + 3), (int)(Map.CENTER.x + 3), (int)(Map.CENTER.x - 3), (int)(Map.CENTER.x - 4), (int)(Map.CENTER.x + 4), (int)Map.CENTER.x, (int)Map.CENTER.x };
        int[] yy = new int[8] { (int)(Map.CENTER.y - 3), (int)(Map.CENTER.y - 3), (int)(Map.CENTER.y + 3), (int)(Map.CENTER.y + 3), (int)Map.CENTER.y, (int)Map.CENTER.y, (int)(Map.CENTER.y + 4), (int)(Map.CENTER.y - 4) };

        for (int i = 0; i < 8; i++)
        {
            Vector2 SP = new Vector2(xx[i], yy[i]);
            defendPos.Add(SP);
        }
    }

    // Update is called once per frame
    protected override void update()
    {
        base.update();
        // Each frame, listeners on onFlicker are told whether the green dragon shield is currently
        // up.
        if (onFlicker != null)
            onFlicker(hasBuff("boss_greenDragonShield"));
    }

    //巨木龍強化版
    protected override void think()
    {
        // States 2 and 6 call skillShot, which sets state 5 (an empty doStay) until its timer sets
        // state back to 0.
        switch (state)
        {
            case 0: // move
                findOtherPlayerList();
                doBossMove(1f);
                break;
            case 1: // 回到起始位置
                if (canMove() && !lockMove)
                    ai.moveTo(Map.CENTER, true);
                break;
            case 5:
                doStay();
                break;
            case 2: // 風球
                skillShot("boss_greenDragon_windBall", 0, 0.5f);
                break;
            case 6: // 風刃
                // Starts re-checking rock cover every 0.25 s. windBroken cancels this check when
                // the attack ends.
                invoke(checkAtRockBack, 0.25f, 0.25f);
                // Action 2 tells skillShot and bossUseSkill to run the full blade sequence, whose
                // break comes 15.5 s later.
                skillShot("greenDragon_windBladeAction", 2, 15.5f);
                break;
        }
    }

    /// <summary>
    /// checkList is the world's own entity list, not a copy. Each soilWell or storageBox found is
    /// killed with this boss as its last attacker.
    /// </summary>
    public void checkObject() {
        List<Entity> checkList = new List<Entity>();
        checkList = myGame.world.allEntList;
        for (int i = 0; i < checkList.Count; i++) {
            string kindString = checkList[i].kindID;
            if (kindString == "soilWell" || kindString == "storageBox") {
                AssetsPoint ap = myGame.world.allEntList[i] as AssetsPoint;
                if (ap != null) {
                    ap.lastAttacker = this;
                    ap.dead();
                }
            }
        }
    }

    protected override void doBossMove(float time)
    {
        base.doBossMove(time);
    }

    protected override void doStay()
    {

    }

    /// <summary>
    /// Server only. Locks movement and turns the boss south, casts the skill, and parks the AI in
    /// state 5 until the timer below fires after `time` seconds.
    /// </summary>
    private void skillShot(string skillName, byte action, float time)
    {
        if (isNotServer)
            return;

        SkillData skData = data.getSkillData(skillName);
        Vector2 dir = -Vector2.up; // 固定為朝南方放技能

        // 停止並面向固定位置
        lockMove = true;
        movingDir = Vector2.zero;
        forward = -Vector2.up;

        bossUseSkill(skData, this, dir, action);
        state = 5; // stop

        invoke(() =>
        {
            if (isServer && action == 2)
            {
                // A boss that dies first returns here, so lockMove and state keep the values set
                // above.
                if (isDead)
                    return;
                windBroken();
                // 避免碎之前的防禦被說是自身攻擊消失
                checkObject();
            }

            lockMove = false;
            state = 0; // move
        }, time, 0);

        // 與技能效果同步，強硬地加入追加邏輯
        invoke(() => {
            if (action == 2 && isServer)
            {
                summonRockDefend();
            }
        }, (time * 0.75f), 0);
    }

    protected override void bossUseSkill(SkillData skill, AssetsPoint target, Vector2 dir, byte action)
    {
        base.bossUseSkill(skill, target, dir, action);

        // Only the blade attack (action 2) on the server adds the roar at the boss, the blade
        // summoned half a unit south of it, and the wind-ball schedule.
        if (action == 2 && isServer)
        {
            doRoarSkill(pos);

            UseSkillRequest cr = new UseSkillRequest();
            SkillData skData = data.getSkillData("boss_greenDragon_windBlade");
            cr.skill = skData;
            myGame.battleModule.sysSummon(this, cr, this.pos - Vector2.up * 0.5f);

            // 此技能準備要放擴散的風球
            skillWindBall();
        }
    }

    /// <summary>
    /// Gives boss_greenDragonBack to each player whose line to the boss passes through a soilWell
    /// lying within 2 units of that player. It removes the buff from every other player, so the
    /// buff tracks cover on each tick.
    /// </summary>
    public void checkAtRockBack()
    {
        List<Player> targetlist = new List<Player>();

        for (int i = 0; i < myGame.playerInfos.Length; i++)
        {
            if (myGame.playerInfos[i].ent != this)
            {
                targetlist.Add(myGame.playerInfos[i].ent);
            }
        }

        for (int i = 0; i < targetlist.Count; i++)
        {
            bool check = false;
            Vector2 vdir = targetlist[i].pos - pos;
            // The ray goes from the boss toward the player and stops at the player's distance, so
            // only things between them count.
            RaycastHit2D[] hitList = Physics2D.RaycastAll(pos, vdir.normalized, Vector2.Distance(pos, targetlist[i].pos));
            for (int j = 0; j < hitList.Length; j++)
            {
                Buff backBuff = myGame.buffModule.createBuff("boss_greenDragonBack");
                if (hitList[j].collider)
                {
                    GameObject hitObj = hitList[j].collider.gameObject;
                    Entity hitEnt = hitObj.GetComponent<Entity>();
                    if (hitEnt)
                    {
                        if (hitEnt.kindID == "soilWell" && Vector2.Distance(hitEnt.pos, targetlist[i].pos) < 2f)
                        {
                            check = true;
                            if (!targetlist[i].hasBuff("boss_greenDragonBack"))
                            {
                                backBuff = myGame.buffModule.createBuff("boss_greenDragonBack");
                                targetlist[i].addBuff(backBuff);
                            }
                            // The first qualifying rock is enough, so the scan of hits stops here.
                            break;
                        }
                    }
                }
            }
            if (!check)
            {
                targetlist[i].removeBuff("boss_greenDragonBack");
            }
        }
    }

    //巨木龍強化版被破掉
    private void windBroken()
    {
        // Stops the repeating cover check first, so the cover buffs read below keep their values
        // at the moment of the break.
        cancelInvoke(checkAtRockBack);
        Rpc_windBroken();

        if (isServer)
        {
            for (int i = 0; i < myGame.playerInfos.Length; i++) {
                Player pe = myGame.playerInfos[i].ent;
                Vector2 vdir = pe.pos - pos;
                // Players with either protecting buff are spared and lose the cover buff. The rest
                // get the curse, 100 damage and 0.2 knockback pushed away from the boss.
                if (!pe.hasBuff("boss_greenDragonBack") && !pe.hasBuff("boss_summonWind")) {
                    Buff buffCurse = myGame.buffModule.createBuff("boss_greenDragonCurse");
                    pe.addBuff(buffCurse);

                    AttackInfo ai = new AttackInfo();
                    ai.damage = 100;
                    ai.attackBackPower = 0.2f;
                    ai.owner = owner;
                    ai.attackDir = vdir;
                    pe.hurt(ai);
                } else {
                    pe.removeBuff("boss_greenDragonBack");
                }
            }
        }
    }

    [ClientRpc]
    private void Rpc_windBroken() {
        // Flashes a pale green mask in over 0.1 s, then fades it out over 0.3 s starting 0.11 s
        // later.
        BlackMask bs = ui.getUI<BlackMask>("InGameMask");
        bs.fadeInByColor(0.1f, new Color(0.9f, 1, 0.9f, 0.75f));
        invoke(() => {
            bs.fadeOutByColor(0.3f, new Color(0.9f, 1, 0.9f, 0.75f));
        }, 0.11f, 0);

        ui.getUI<TutorBobTipUI>().resetStringByOnly("ui_loaddingTip_windDragon_tip04_desc");
        string soundPath = "sound_whiteShield_blocked";
        playSound(soundPath, 1f, 1f);
    }

    /// <summary>
    /// Fires eight balls 1.3 s apart, from 1.3 s to 10.4 s, stepping the angle by −45° from 0°
    /// through 45°. windBrokenReady follows at 12 s. Each callback first checks isDead.
    /// </summary>
    private void skillWindBall() {
        invoke(() => {
            if (isDead)
                return;

            doSkillWindBall(MyUtility.angleToV2(0f), 0);
        }, 1.3f, 0);
        invoke(() => {
            if (isDead)
                return;

            doSkillWindBall(MyUtility.angleToV2(315f), 0);
        }, 2.6f, 0);
        invoke(() => {
            if (isDead)
                return;

            doSkillWindBall(MyUtility.angleToV2(270f), 0);
        }, 3.9f, 0);
        invoke(() => {
            if (isDead)
                return;

            doSkillWindBall(MyUtility.angleToV2(225f), 0);
        }, 5.2f, 0);
        invoke(() => {
            if (isDead)
                return;

            doSkillWindBall(MyUtility.angleToV2(180f), 0);
        }, 6.5f, 0);
        invoke(() => {
            if (isDead)
                return;

            doSkillWindBall(MyUtility.angleToV2(135f), 0);
        }, 7.8f, 0);
        invoke(() => {
            if (isDead)
                return;

            doSkillWindBall(MyUtility.angleToV2(90f), 0);
        }, 9.1f, 0);
        invoke(() => {
            if (isDead)
                return;

            doSkillWindBall(MyUtility.angleToV2(45f), 0);
        }, 10.4f, 0);

        invoke(() => {
            if (isDead)
                return;

            windBrokenReady();
        }, 12f, 0);
    }

    private void doSkillWindBall(Vector2 angle, float dis = 0)
    {
        if (isNotServer)
            return;

        UseSkillRequest cr = new UseSkillRequest();
        // Each ball is a boss_greenDragon_windBladeBall shot in the given direction. The dis
        // argument is not read.
        SkillData skData = data.getSkillData("boss_greenDragon_windBladeBall");
        cr.skill = skData;
        cr.dir = angle;
        myGame.battleModule.doShoot(this, cr, false, false);
    }


    protected void doRoarSkill(Vector2 pos) {
        UseSkillRequest cr = new UseSkillRequest();
        SkillData skData = data.getSkillData("boss_greenDragon_Roar");
        cr.skill = skData;
        myGame.battleModule.sysSummon(this, cr, pos);
    }

    protected override void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp) {
        base.onHurt(attackInfo, beforeHp, afterHp);
    }

    /// <summary>
    /// Counts the living windBallMinion_Boss entities on each poll. With none left the shield is
    /// removed; otherwise a new shield buff is added.
    /// </summary>
    protected void checkWindDefend()
    {
        int track = 0;
        for (int i = 0; i < myGame.world.allEntList.Count; i++)
        {
            if (myGame.world.allEntList[i].kindID=="windBallMinion_Boss")
            {
                track++;
            }
        }

        if (track == 0) {
            removeBuff("boss_greenDragonShield");
        } else {
            Buff actionDefend = myGame.buffModule.createBuff("boss_greenDragonShield");
            addBuff(actionDefend);
        }
    }

    #endregion

    #region method
    private void windBrokenReady() {
        Rpc_windBrokenReady();
    }

    // BOSS被破後，在防禦列陣召喚後
    [ClientRpc]
    private void Rpc_windBrokenReady() {
        BlackMask bs = ui.getUI<BlackMask>("InGameMask");
        // Plays a series of green mask fades from 0 s to 2.2 s, then plays the roar sound.
        bs.fadeInByColor(DASH_BREAK_MAGNI, new Color(0.9f, 1, 0.9f, BLOCK_TIME));
        invoke(() => {
            bs.fadeOutByColor(0.2f, new Color(0.9f, 1, 0.9f, BLOCK_TIME));
        }, DASH_BREAK_MAGNI, 0);
        invoke(() => {
            bs.fadeInByColor(DASH_BREAK_MAGNI, new Color(0.9f, 1, 0.9f, 0.25f));
        }, 0.6f, 0);
        invoke(() => {
            bs.fadeOutByColor(0.2f, new Color(0.9f, 1, 0.9f, 0.25f));
        }, (1f), 0);
        invoke(() => {
            bs.fadeOutByColor(DASH_BREAK_MAGNI, new Color(0.9f, 1, 0.9f, 0.35f));
        }, (1.2f), 0);
        invoke(() => {
            bs.fadeOutByColor(0.2f, new Color(0.9f, 1, 0.9f, 0.35f));
        }, (1.6f), 0);
        invoke(() => {
            bs.fadeOutByColor(DASH_BREAK_MAGNI, new Color(0.9f, 1, 0.9f, 0.35f));
        }, (1.8f), 0);
        invoke(() => {
            bs.fadeOutByColor(0.2f, new Color(0.9f, 1, 0.9f, 0.35f));
        }, (2.2f), 0);

        string soudPath = "char_dragon_roar02";
        playSound(soudPath, 1f, 1f);
    }

    private void summonRockDefend()
    {
        // Shuffles the eight spots in place and fills the first four, so each cast raises four
        // rocks at a random choice of spots.
        MyUtility.shuffle<Vector2>(defendPos);
        for (int i = 0; i < 4; i++)
        {
            AssetsPoint isp = myGame.entityFactory.create("soilWell", defendPos[i]) as AssetsPoint;
        }
        Rpc_summonRockDefend();
    }

    [ClientRpc]
    private void Rpc_summonRockDefend()
    {
        // The tutorial tip is shown only while the tutorial module reports the boss tip level
        // limit.
        if (myApp.tutorModule.underBossTipLimitLevel()) {
            ui.getUI<TutorBobTipUI>().resetStringByOnly("ui_loaddingTip_windDragon_tip03_desc");
            ui.getUI<TutorBobTipUI>().createBobTipSameTime(new Vector2(0, bobTipAdjustHeight), "soilWell", "ui_loaddingTip_windDragon_tip03_desc", true);
        }
    }

    public override void bossExit(bool isDontTriggerDeadEvent = true)
    {
        // Before the base exit runs, destroys every wind ball, blade, tornado and roar entity
        // still in the world.
        foreach (Entity ent in myGame.world.allEntList)
        {
            if (ent.kindID == "windBallMinion_Boss" || ent.kindID == "windDragon_bladeMinion"
                || ent.kindID == "tornadoMinion_Boss" || ent.kindID == "windDragon_roar") {
                ent.destroy(false);
            }
        }
        
        base.bossExit(isDontTriggerDeadEvent);
    }

    #endregion
}
