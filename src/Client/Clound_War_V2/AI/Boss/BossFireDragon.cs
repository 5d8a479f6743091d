/*
 * Drives a fire-dragon boss on top of the shared `Boss` behaviour. On the server it starts with
 * two buffs and a shield skill. Its think loop then cycles through moving, a fireball shot and a
 * larger fire-fall attack. Each shot locks movement and parks the state until a timer returns it
 * to the move state. Whenever the shield buff is missing, `checkShield` schedules a red fade-out
 * on clients and, eight seconds later, re-adds the shield and fades the red back in. Big attacks
 * also roar and queue two timed sweeps of falling fire over a 4 by 4 grid around the map centre.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class BossFireDragon : Boss
{
    protected override void awake()
    {
        base.awake();

        hpMax = hpMax;
    }

    protected override void start()
    {
        // Only the server adds the defend and shield buffs and performs the shield skill; one
        // second later it asks clients to fade in the red background.
        base.start();
        if (isServer)
        {
            Buff buff = myGame.buffModule.createBuff("boss_commonDefend", null, 0, 99);
            addBuff(buff);

            buff = myGame.buffModule.createBuff("boss_redDragonShield", null, 0, 99);
            addBuff(buff);


            SkillData skillData = data.getSkillData("boss_redDragon_shield", 0);
            myGame.battleModule.performNextSkill(this, skillData);
            invoke(delegate
            {
                fireBG();
            },1);
        }
    }

    /// <summary>
    /// Every frame, any `onFlicker` subscriber is told whether the shield buff is currently
    /// present.
    /// </summary>
    protected override void update()
    {
        base.update();
        if (onFlicker != null)
        {
            onFlicker(hasBuff("boss_redDragonShield"));
        }
    }

    protected override void think()
    {

        // `checkShield` runs on every think tick, before the state switch. A lost shield is
        // therefore noticed at the think rate, which `Boss.awake` sets to 0.5 s for both minimum
        // and maximum.
        checkShield();
        switch (state)
        {
            case STATE_DO_MOVE:
                // The target is refreshed first, so the coming shot aims at the living player with
                // the highest boss score. `doBossMove` switches to `STATE_MOVE` at once and picks
                // the attack state 2.5 s later.
                findOtherPlayerList();
                doBossMove(2.5f);
                break;
            case STATE_MOVE:
                if (canMove() && lockMove == false)
                {
                    // The boss chases its target only while within 1.25 units of the map centre.
                    // For example, at 1.0 units away it moves toward the target; at 1.3 units it
                    // heads back to the centre.
                    float dis = Vector2.Distance(Map.CENTER, pos);

                    if (targetEnt != null && dis < 1.25f)
                    {
                        ai.moveTo(targetEnt.pos);
                    }
                    else
                    {
                        ai.moveTo(Map.CENTER);
                    }
                }
                break;
            case STATE_STAY:
                doStay();
                break;
            case STATE_ATTACK:
                // A normal shot uses action 0 and holds the boss for 2.5 s. The big attack below
                // uses action 2, which `bossUseSkill` turns into the roar and fire-fall sweeps,
                // and holds for 3 s.
                skillShot("boss_redDragon_fireBall", 0, 2.5f);
                break;
            case STATE_BIG_ATTACK:
                skillShot("boss_redDragon_fireFallAction", 2, 3);
                break;
        }
    }

    /// <summary>
    /// Kept empty, so `STATE_STAY` does nothing here. The boss leaves it only through the timer in
    /// `skillShot`, not through the base one-second switch to `STATE_ATTACK`.
    /// </summary>
    protected override void doStay()
    {

    }

    protected override void checkShield()
    {
        base.checkShield();
        // `isRestoreShield` stops a second restore from being scheduled while the eight-second
        // timer is pending. It is cleared inside that timer, right after the shield buff is
        // re-added.
        if (isRestoreShield == false && hasBuff("boss_redDragonShield") == false)
        {
            isRestoreShield = true;
            // The fade-out is sent 0.1 s after the loss is seen. The shield and a fresh fade-in
            // follow 8 s after the loss.
            invoke(delegate
            {
                CallRpc_onCancelFireBG();
            }, 0.1f);

            invoke(delegate
            {
                Buff buff = myGame.buffModule.createBuff("boss_redDragonShield", null, 0, 99);
                addBuff(buff);
                isRestoreShield = false;
                fireBG();
            }, 8);
        }
    }

    private void fireBG()
    {
        CallRpc_onFireBG();
    }

    public void CallRpc_onFireBG() { Rpc_onFireBG(); }
    [ClientRpc]
    void Rpc_onFireBG()
    {
        // Runs on clients; a dead boss shows no red fade-in.
        if (!isDead)
        {
            BlackMask ui = base.ui.getUI<BlackMask>("InGameMask");
            ui.fadeInByColor(BLOCK_TIME, new Color(0.25f, 0, 0, BLOCK_TIME));
        }
    }

    public void CallRpc_onCancelFireBG() { Rpc_onCancelFireBG(); }
    [ClientRpc]
    void Rpc_onCancelFireBG()
    {
            // Unlike the fade-in, this fade-out runs whether or not the boss is dead.
            BlackMask ui = base.ui.getUI<BlackMask>("InGameMask");
            ui.fadeOutByColor(0.2f, new Color(0.25f, 0, 0, BLOCK_TIME));
    }


    private void skillShot(string skillName, byte action, float time)
    {
        // Only the server runs shots. Each shot also drops one extra aerolite on a random grid
        // cell before the skill fires.
        if (isNotServer)
        {
            return;
        }
        invokeFireFall();

        var skill = data.getSkillData(skillName);
        // The aim vector runs from the boss to `targetEnt`, so `targetEnt` must already have been
        // set by `findOtherPlayerList` earlier in the move cycle.
        var d = targetEnt.pos - pos;
        lockMove = true;
        movingDir = Vector2.zero;
        bossUseSkill(skill, this, d, action);

        // 5 is `STATE_STAY`, so think runs the empty `doStay` until the timer below sets state 0
        // (`STATE_DO_MOVE`) and unlocks movement.
        state = 5;
        invoke(delegate
        {
            if (isServer)
            {
                // After the hold, the server summons the fire-strike skill at the boss's own
                // position with `skillPos` 4.
                skill = data.getSkillData("boss_redDragon_fireStrike");
                UseSkillRequest request = new UseSkillRequest();
                request.skill = skill;
                request.skillPos = 4;
                if (this == null)
                {
                    Debug.Log("stop");
                }
                myGame.battleModule.sysSummon(this, request, pos);
            }

            lockMove = false;
            state = 0;
        }, time);
    }

    protected override void bossUseSkill(SkillData skill, AssetsPoint target, Vector2 dir, byte action)
    {
        base.bossUseSkill(skill, target, dir, action);
        // Action 2 marks the big attack. The server summons the roar at the boss's position and
        // queues the fire-fall sweeps. The roar sound is requested with `broadcast` set, outside
        // the server check.
        if (action == 2)
        {
            if (isServer)
            {
                doRoarSkill(pos);
                skillFireFall();
            }
            SoundRequest request = new SoundRequest();
            request.name = "char_dragon_roar02";
            request.broadcast = true;
            playSound(request);
        }
    }

    private void invokeFireFall()
    {
        // Builds the same 4 by 4 grid as `skillFireFall`. Columns and rows start 5 units below the
        // centre and step by 3.2, truncated to ints and snapped through `Map.getIndex` and
        // `Map.getPos`. With a centre x of 20, the x values are 15, 18, 21 and 24. The index is
        // 4*i+j, so i picks the x column and j the y row.
        Vector2[] temp = new Vector2[16];
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                int x = (int)(Map.CENTER.x - 5 + i * 3.2f);
                int y = (int)(Map.CENTER.y - 5 + j * 3.2f);
                int index = Map.getIndex(x, y);
                Vector2 pos = Map.getPos(index);
                temp[4 * i + j] = pos;
            }
        }
        // With int arguments, `Random.Range` excludes the upper bound, so r runs from 0 to 15 and
        // can land on any of the 16 cells.
        int r = UnityEngine.Random.Range(0, 16);
        doSkillFireFallEX(temp[r], 0.5f);
    }

    private void skillFireFall()
    {
        // Clients get the fire-dragon tip text. Then two sweeps of paired aerolites are scheduled:
        // the `ofx` pattern at 0.6 to 1.5 s, and the `ofy` pattern at 2.5 to 3.4 s, with waves 0.3
        // s apart.
        CallRpc_skillFireFall();
        // `ofx` and `ofy` are read at the same index, so the only combinations are (1,2), (1,3),
        // (2,4), (3,1), (3,4), (4,2) and (4,3). The two sweeps never use the same pattern.
        int[] ofx = new int[] { 1, 1, 2, 3, 3, 4, 4 };
        int[] ofy = new int[] { 2, 3, 4, 1, 4, 2, 3 };
        int ind = UnityEngine.Random.Range(0, ofx.Length);
        Vector2[] fallPos = new Vector2[16];

        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                int x = (int)(Map.CENTER.x - 5 + i * 3.2f);
                int y = (int)(Map.CENTER.y - 5 + j * 3.2f);
                int index = Map.getIndex(x, y);
                Vector2 pos = Map.getPos(index);
                fallPos[4 * i + j] = pos;
            }
        }

        switch (ofx[ind])
        {
            // Pattern 1 hits cells with j 1 and 2, the two middle rows, walking i from 0 to 3
            // across the columns.
            case 1:
                invoke(delegate
                {
                    doSkillFireFall(fallPos[1], 0.5f);
                    doSkillFireFall(fallPos[2], 0.5f);
                }, 0.6f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[5], 0.5f);
                    doSkillFireFall(fallPos[6], 0.5f);
                }, 0.9f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[9], 0.5f);
                    doSkillFireFall(fallPos[10], 0.5f);
                }, 1.2f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[13], 0.5f);
                    doSkillFireFall(fallPos[14], 0.5f);
                }, 1.5f);
                break;
            // Pattern 2 hits cells with i 1 and 2, the two middle columns, walking j from 0 to 3.
            case 2:
                invoke(delegate
                {
                    doSkillFireFall(fallPos[4], 0.5f);
                    doSkillFireFall(fallPos[8], 0.5f);
                }, 0.6f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[5], 0.5f);
                    doSkillFireFall(fallPos[9], 0.5f);
                }, 0.9f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[6], 0.5f);
                    doSkillFireFall(fallPos[10], 0.5f);
                }, 1.2f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[7], 0.5f);
                    doSkillFireFall(fallPos[11], 0.5f);
                }, 1.5f);

                break;
            // Pattern 3 hits the outer columns, i 0 and 3, walking j down from 3 to 0.
            case 3:
                invoke(delegate
                {
                    doSkillFireFall(fallPos[3], 0.5f);
                    doSkillFireFall(fallPos[15], 0.5f);
                }, 0.6f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[2], 0.5f);
                    doSkillFireFall(fallPos[14], 0.5f);
                }, 0.9f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[1], 0.5f);
                    doSkillFireFall(fallPos[13], 0.5f);
                }, 1.2f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[0], 0.5f);
                    doSkillFireFall(fallPos[12], 0.5f);
                }, 1.5f);
                break;
            // Pattern 4 hits the outer rows, j 0 and 3, walking i down from 3 to 0.
            case 4:
                invoke(delegate
                {
                    doSkillFireFall(fallPos[12], 0.5f);
                    doSkillFireFall(fallPos[15], 0.5f);
                }, 0.6f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[8], 0.5f);
                    doSkillFireFall(fallPos[11], 0.5f);
                }, 0.9f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[4], 0.5f);
                    doSkillFireFall(fallPos[7], 0.5f);
                }, 1.2f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[0], 0.5f);
                    doSkillFireFall(fallPos[3], 0.5f);
                }, 1.5f);
                break;
        }

        // The second sweep uses the same four pattern layouts, each wave 1.9 s later than its
        // first-sweep counterpart.
        switch (ofy[ind])
        {
            case 1:
                invoke(delegate
                {
                    doSkillFireFall(fallPos[1], 0.5f);
                    doSkillFireFall(fallPos[2], 0.5f);
                }, 2.5f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[5], 0.5f);
                    doSkillFireFall(fallPos[6], 0.5f);
                }, 2.8f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[9], 0.5f);
                    doSkillFireFall(fallPos[10], 0.5f);
                }, 3.1f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[13], 0.5f);
                    doSkillFireFall(fallPos[14], 0.5f);
                }, 3.4f);
                break;
            case 2:
                invoke(delegate
                {
                    doSkillFireFall(fallPos[4], 0.5f);
                    doSkillFireFall(fallPos[8], 0.5f);
                }, 2.5f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[5], 0.5f);
                    doSkillFireFall(fallPos[9], 0.5f);
                }, 2.8f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[6], 0.5f);
                    doSkillFireFall(fallPos[10], 0.5f);
                }, 3.1f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[7], 0.5f);
                    doSkillFireFall(fallPos[11], 0.5f);
                }, 3.4f);

                break;
            case 3:
                invoke(delegate
                {
                    doSkillFireFall(fallPos[3], 0.5f);
                    doSkillFireFall(fallPos[15], 0.5f);
                }, 2.5f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[2], 0.5f);
                    doSkillFireFall(fallPos[14], 0.5f);
                }, 2.8f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[1], 0.5f);
                    doSkillFireFall(fallPos[13], 0.5f);
                }, 3.1f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[0], 0.5f);
                    doSkillFireFall(fallPos[12], 0.5f);
                }, 3.4f);
                break;
            case 4:
                invoke(delegate
                {
                    doSkillFireFall(fallPos[12], 0.5f);
                    doSkillFireFall(fallPos[15], 0.5f);
                }, 2.5f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[8], 0.5f);
                    doSkillFireFall(fallPos[11], 0.5f);
                }, 2.8f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[4], 0.5f);
                    doSkillFireFall(fallPos[7], 0.5f);
                }, 3.1f);

                invoke(delegate
                {
                    doSkillFireFall(fallPos[0], 0.5f);
                    doSkillFireFall(fallPos[3], 0.5f);
                }, 3.4f);
                break;
        }
    }

    public void CallRpc_skillFireFall() { Rpc_skillFireFall(); }
    [ClientRpc]
    void Rpc_skillFireFall()
    {
        ui.getUI<TutorBobTipUI>().resetStringByOnly("ui_loaddingTip_fireDragon_tip03_desc");
    }

    private void doSkillFireFall(Vector2 pos, float dis = 0.5f)
    {
        // Each cell position is jittered by up to `dis` on each axis. With the default 0.5, an
        // aerolite lands anywhere in a 1 by 1 square around the cell centre.
        float x = UnityEngine.Random.Range(-dis, dis);
        float y = UnityEngine.Random.Range(-dis, dis);
        pos = pos + new Vector2(x, y);

        UseSkillRequest request = new UseSkillRequest();
        SkillData skillData = data.getSkillData("bossRedDragon_fireAerolite");
        request.skill = skillData;
        myGame.battleModule.sysSummon(this, request, pos);
    }

    private void doSkillFireFallEX(Vector2 pos, float dis = 0.5f)
    {
        // Same jitter as `doSkillFireFall`, but this summons the EX aerolite; it is used for the
        // single extra drop on each shot.
        float x = UnityEngine.Random.Range(-dis, dis);
        float y = UnityEngine.Random.Range(-dis, dis);
        pos = pos + new Vector2(x, y);

        UseSkillRequest request = new UseSkillRequest();
        SkillData skillData = data.getSkillData("bossRedDragon_fireAeroliteEX");
        request.skill = skillData;
        myGame.battleModule.sysSummon(this, request, pos);
    }

    protected void doRoarSkill(Vector2 pos)
    {
        UseSkillRequest request = new UseSkillRequest();
        SkillData skillData = data.getSkillData("boss_redDragon_Roar");
        request.skill = skillData;
        myGame.battleModule.sysSummon(this, request, pos);
    }

    protected override void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp)
    {
        // On the server, a non-DOT hit triggers the barrier skill when a random value above 0.5
        // comes up while the shield buff is present.
        if (isServer && attackInfo.isDOT == false)
        {
            float v = UnityEngine.Random.Range(0, 1f);
            if (v > 0.5f && hasBuff("boss_redDragonShield"))
            {
                SkillData skillData = data.getSkillData("boss_redDragon_barrier");
                myGame.battleModule.performNextSkill(this, skillData);
            }
        }

        Player attacker = attackInfo.owner as Player;

        // A player's hit with `boss_redDragon_fireCrash` adds 8% of `hpMax` as extra boss score,
        // on top of the damage score added by `base.onHurt`. For example, `hpMax` 2000 gives 160.
        if (attacker && attackInfo.skill != null && attackInfo.skill.skillName == "boss_redDragon_fireCrash")
        {
            int value = (int)(hpMax * 0.08f);
            attacker.addBossScore(value);
        }

        base.onHurt(attackInfo, beforeHp, afterHp);
    }

    protected override void onDead()
    {
        // The red tint is faded out before the base death handling runs.
        BlackMask ui = base.ui.getUI<BlackMask>("InGameMask");
        ui.fadeOutByColor(0.2f, new Color(0.25f, 0, 0, BLOCK_TIME));

        base.onDead();
    }

    public override void bossExit(bool isDontTriggerDeadEvent = true)
    {
        base.bossExit(isDontTriggerDeadEvent);
    }

}
