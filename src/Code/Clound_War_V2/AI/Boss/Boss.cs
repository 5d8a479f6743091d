/*
 * Shared boss behaviour built on `Creature`. `awake` scales `hpMax` by the active player count and
 * splits it into item-drop steps. `update` refreshes the list of other players and strips a fixed
 * set of buffs on the server. It then lets think run on the owning instance at the AI sub-module's
 * pace. Subclasses drive the byte `state` through think, using `doBossMove` to alternate normal
 * and big attacks and `bossUseSkill` to fire skills while facing one of four directions. `onHurt`
 * turns damage into boss score and, on the server, drops items as hp crosses drop steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Boss : Creature
{
    protected const byte STATE_DO_MOVE = 0x0;

    protected const byte STATE_MOVE = 0x1;

    protected const byte STATE_ATTACK = 0x2;

    protected const byte STATE_DO_BACK = 0x3;

    protected const byte STATE_BACK = 0x4;

    protected const byte STATE_STAY = 0x5;

    protected const byte STATE_BIG_ATTACK = 0x6;

    [ShowInInspector("幾次攻擊後施放大招")]
    public int maxAttackCount = 2;

    protected AISubModule ai;

    public bool isDontTriggerDeadEvent;
    /// <summary>
    /// Current AI step, one of the `STATE_` constants. Subclasses read it in think and change it
    /// directly or from timers.
    /// </summary>
    protected byte state;

    private Vector2 targetPos;

    protected int attackCount;

    protected bool lockMove;

    private Player[] otherPlayers;

    /// <summary>
    /// Number of drop rounds the boss holds in total. `dropCut` is the hp per round, and
    /// `dropStorage` counts the rounds not yet dropped.
    /// </summary>
    private int dropStorageMax = 20;

    protected bool isRestoreShield;
    public Entity targetEnt;
    public Action<bool> onFlicker;
    public Action<int> onAwardAct;
    public Action onExitAct;
    private float dropCut;
    private int dropStorage;

    #region override
    protected override void awake()
    {
        base.awake();
        ai = gameObject.AddComponent<AISubModule>();
        ai.thinkTimeMin = 0.5f;
        ai.thinkTimeMax = 0.5f;
        isUnstopable = true;

        var iCount = myGame.activePlayerCount;

        // Each extra player adds less hp than the one before: the terms are 320, 285, 260, 245 and
        // 240 for the first five players, so four players add 1110.
        for (var i = 0; i < iCount; i++)
        {
            hpMax = hpMax + 320 - i * (5 * (8 - i));
        }

        // Only logs the scaled totals for 2 to 6 players; it changes no state.
        for (var i = 2; i < 7; i++)
        {
            var iCount2 = i;
            var value = 0;
            for (var j = 0; j < iCount2; j++)
            {
                value = value + 320 - j * (5 * (8 - j));
            }
            Debug.Log("Number :" + i + "->" + value * 1.65f);
        }

        // Three players multiply the total by 1.1; every other player count multiplies it by 1.65.
        if (iCount == 3)
        {
            hpMax = (int)(hpMax * 1.1f);
        }
        else
        {
            hpMax = (int)(hpMax * 1.65f);
        }

        // With more than two players, the pass score is `hpMax` split over all but one player:
        // `hpMax` 3000 with 4 players gives 1000. One or two players override the scaling with 100
        // hp and a pass score of 5.
        if (iCount > 2)
        {
            myGame.ruleModule.bossPassScore = hpMax / (iCount - 1);
        }
        else
        {
            myGame.ruleModule.bossPassScore = 5;
            hpMax = 100;
        }

        // With `hpMax` 100, `dropCut` is 5, so one drop round is owed for every 5 hp lost.
        dropCut = hpMax / dropStorageMax;
        dropStorage = dropStorageMax;
    }

    protected override void start()
    {
        base.start();
        addSub(ai);
        Debug.Log(hpMax);
    }

    protected override void update()
    {
        // The player list and buff stripping run before think. Think itself runs only where
        // `isMine` is true and the AI sub-module allows a think.
        setupOtherPlayerList();
        immunityBuff();
        if (isMine && ai.canThink())
        {
            think();
        }

        base.update();
    }

    protected virtual void think()
    {

    }

    protected virtual void checkShield()
    {

    }

    protected virtual void doBossMove(float time)
    {
        state = STATE_MOVE;
        invoke(delegate
        {
            // With `maxAttackCount` 2, counts 0 and 1 give `STATE_ATTACK` and raise the count to 1
            // and 2. The next call sees 2, gives `STATE_BIG_ATTACK` and resets to 0, so two normal
            // attacks come before each big one.
            if (attackCount >= maxAttackCount)
            {
                state = STATE_BIG_ATTACK;
                attackCount = 0;
            }
            else
            {
                state = STATE_ATTACK;
                attackCount++;
            }
        }, time);
    }

    protected virtual void doStay()
    {
        Debug.Log("????");
        invoke(delegate
        {
            state = STATE_ATTACK;
        }, 1);
    }

    protected override void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp)
    {
        Player playerAttacker = attackInfo.owner as Player;

        if (playerAttacker)
        {
            // When `afterHp` exceeds `beforeHp`, the hit counts as zero damage.
            float damage = beforeHp - afterHp;
            if (damage < 0)
            {
                damage = 0;
            }

            playerAttacker.addBossScore(Mathf.FloorToInt(damage));

            if (isServer)
            {
                playerAttacker.playerResults.damageToBoss += damage;
            }

            if (isServer)
            {
                // `value` is how many drop rounds the remaining hp still covers; the rounds above
                // it are owed. With `dropCut` 5 and `dropStorage` 20, a hit to 87 hp gives 17.4
                // and `count` 2, leaving 18. A later hit to 85 hp gives 17 and one more round.
                float value = afterHp / dropCut;
                if (dropStorage > 0 && value < dropStorage)
                {
                    int count = (int)(dropStorage - value);
                    for (int i = 0; i < count; i++)
                    {
                        if (dropStorage > 0)
                        {
                            dropStorage--;
                        }
                        else
                        {
                            break;
                        }
                        // Each round drops, per active player, one food item, one `blueLeaf` and
                        // two coins. The food is cheese for rolls below 3, bread below 5, and meat
                        // otherwise.
                        ItemInfo item = null;

                        int ch = 0;
                        for (int x = 0; x < myGame.activePlayerCount; x++)
                        {
                            ch = MyUtility.random(0, 6);
                            if (ch < 3)
                            {
                                item = myGame.itemModule.create("cheese", 0);
                            }
                            else if (ch < 5)
                            {
                                item = myGame.itemModule.create("bread", 0);
                            }
                            else
                            {
                                item = myGame.itemModule.create("meat", 0);
                            }
                            dropItem(item, 5, 1, 1);
                        }

                        for (int x = 0; x < myGame.activePlayerCount; x++)
                        {
                            string itemName = null;
                            itemName = "blueLeaf";
                            item = myGame.itemModule.create(itemName, 0);
                            dropItem(item, 5, 1, 1);
                        }

                        for (int x = 0; x < myGame.activePlayerCount * 2; x++)
                        {
                            item = myGame.itemModule.create("coin", 0);
                            dropItem(item, 5, 1, 1);
                        }
                    }
                }
            }
        }
        base.onHurt(attackInfo, beforeHp, afterHp);
    }

    protected override void onDead()
    {
        base.onDead();
        // `base.onDead` always runs. The award, kill notification and roar are skipped when
        // `isDontTriggerDeadEvent` is set, which `bossExit` does by default.
        if (isDontTriggerDeadEvent)
        {
            return;
        }

        // Only a kill by the local player invokes `onAwardAct` with 50. `onKillBoss` receives null
        // when the last attacker is not a `Player`.
        var ent = lastAttacker as Player;
        if (ent && ent.isSelf && onAwardAct != null)
        {
            onAwardAct(50);
        }

        myGame.ruleModule.onKillBoss(ent);


        string path = "char_dragon_roar01";
        playSound(path, 1, 1);
    }

    private void immunityBuff()
    {
        // On the server, any of these six buffs is removed on every frame it is present.
        if (isServer)
        {
            string[] array = new[] { "common_burn", "common_flow", "common_freeze", "common_frost", "common_stun", "octopus_poisonWater" };
            for (int i = 0; i < array.Length; i++)
            {
                if (hasBuff(array[i]))
                {
                    removeBuff(array[i]);
                }
            }
        }
    }

    protected virtual void bossUseSkill(SkillData skill, AssetsPoint target, Vector2 dir, byte action)
    {
        if (myGame.isLockControl)
        {
            return;
        }
        UseSkillRequest request = new UseSkillRequest();
        request.skill = skill;
        request.target = target;
        request.dir = dir;
        request.skillPos = action;
        // `request.dir` keeps the unsnapped direction, because `Vector2` is a struct copied into
        // the request before `dir` is reassigned. Only `ai.forward` gets the snapped direction.
        float angle = MyUtility.v2ToAngle(dir);

        // Angles fall into 90-degree sectors centred on 0, 90, 180 and 270, mapped to up, left,
        // down and right.
        if (angle < 45 || angle > 315)
        {
            dir = Vector2.up;
        }
        else if (angle < 135)
        {
            dir = -Vector2.right;
        }
        else if (angle < 225)
        {
            dir = -Vector2.up;
        }
        else
            dir = Vector2.right;
        ai.forward = dir;

        useSkill(request);
    }

    private void setupOtherPlayerList()
    {
        // Built once, on the first frame that `playerInfos` exists, leaving out entries whose
        // `ent` is this boss. Later changes to `playerInfos` are not picked up.
        if (otherPlayers == null && myGame.playerInfos != null)
        {
            List<Player> list = new List<Player>();
            for (int i = 0; i < myGame.playerInfos.Length; i++)
            {
                if (myGame.playerInfos[i].ent != this)
                {
                    list.Add(myGame.playerInfos[i].ent);
                }
            }
            otherPlayers = list.ToArray();
        }
    }

    protected void findOtherPlayerList()
    {
        // Picks the living player with the highest `bossScore`. Players above 9999 are skipped
        // unless the list has only one entry. If nobody qualifies, `targetEnt` keeps its previous
        // value.
        float maxScore = -10000;
        if (otherPlayers != null)
        {
            for (int i = 0; i < otherPlayers.Length; i++)
            {
                Player player = otherPlayers[i];

                if (player == null)
                {
                    continue;
                }

                if (player.isDead)
                {
                    continue;
                }

                var bossScore = player.bossScore;
                if (player.bossScore > 9999 && otherPlayers.Length != 1)
                {
                    continue;
                }
                if (maxScore < bossScore)
                {
                    maxScore = bossScore;
                    targetEnt = player;
                }
            }
        }
    }
    #endregion override

    #region other
    public virtual void bossExit(bool isDontTriggerDeadEvent = true)
    {
        // The flag is stored before the server calls `dead()`, since `onDead` reads it to decide
        // whether to skip the award and kill events.
        this.isDontTriggerDeadEvent = isDontTriggerDeadEvent;
        if (isServer)
        {
            dead();
        }

        // `onExitAct` is called only when dead events are suppressed.
        if (isDontTriggerDeadEvent)
        {
            onExitAct();
        }
    }
    #endregion
}
