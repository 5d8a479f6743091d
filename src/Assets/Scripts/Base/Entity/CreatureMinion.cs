/*
 * Runs a server-driven ranged minion that periodically aims its shot skill at the closest living
 * player and plays the cast on every client. On the server, start schedules doAttack through
 * invoke, and update keeps building the target list until player infos exist. doAttack picks a
 * target and hands a direction to skillShot, which after a short delay builds a request through
 * bossUseSkill. The request passes useSkill and useSkillCheck, then Rpc_useSkill marks the minion
 * as acting and starts actTimer. Phase 2 of actTimer applies the stored request in the battle
 * module and then clears the acting state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;


public class CreatureMinion : Minion
{
    [ShowInInspector("是否中立")]
    public bool isNeutral;
    [ShowInInspector("最大射程")]
    public float limitRange;
    [ShowInInspector("自訂預設技能")]
    public string customSkill;

    public System.Action<UseSkillRequest> onUseSkill;
    private UseSkillRequest useSkillRequest;
    private float attackFeg = 3f;
    protected float tempReqTimer;
    protected UseSkillRequest tempUseSkillReq;

    private Player[] otherPlayers;
    public bool isActing;

    private string shotSkill;

    public Entity targetEnt;

    /// <summary>
    /// Timer that paces the cast; its phase callback, onActPhase, is what applies and ends a skill.
    /// </summary>
    public ActTimer actTimer;

    protected override void awake()
    {
        base.awake();
        actTimer = gameObject.AddComponent<ActTimer>();
    }

    protected override void start()
    {
        base.start();
        // The subscription must be made before any Rpc_useSkill plays the timer, or phase 2 would
        // never apply the request.
        actTimer.onActPhase += onActPhase;
        addSub(actTimer);
        // Only the server schedules attacks, and attackFeg (3) is passed as both timing arguments;
        // a non-positive attackFeg turns automatic attacks off.
        if (base.isServer && attackFeg > 0)
        {
            invoke(doAttack, attackFeg, attackFeg);
        }

        // With no skill assigned, the inspector's customSkill is used; otherwise the skill's
        // nextSkill is what gets fired, and an empty result disables doAttack.
        if(skill == null)
        {
            shotSkill = customSkill;
        }else
        {
            shotSkill = skill.nextSkill;
        }
    }

    protected override void update()
    {
        base.update();

        // Called every frame, but the list is only built once, on the first frame where player
        // infos are available.
        setupOtherPlayerList();
      
    }

    void doAttack()
    {

        // Each living player is scored as (20 - distance) * 0.6, and the highest score wins, so
        // the nearest player is chosen: at distance 5 the score is 9, at distance 12 it is 4.8.
        // The -10000 start lets any player closer than about 16687 units qualify.
        if(string.IsNullOrEmpty(shotSkill) == false)
        {
            float minWeight = -10000;

            if (otherPlayers != null)
            {
                for (int c = 0; c < otherPlayers.Length; c++)
                {
                    Player other = otherPlayers[c];
                    if (other == null)
                        continue;
                    if (other.isDead)
                        continue;

                    //優先選擇近的
                    float dis = (20 - distance(this, other)) * 0.6f;
                    float weight = dis;

                    if(minWeight < weight)
                    {
                        minWeight = weight;
                        targetEnt = other;
                    }
                }
                // A shot is fired only when limitRange is positive and the chosen target is inside
                // it. The direction is the raw offset to the target, and targetEnt is cleared
                // after firing.
                if(targetEnt && limitRange > 0 && Vector2.Distance(targetEnt.pos, pos) < limitRange)
                {
                    Vector2 dir = targetEnt.pos - pos;
                    skillShot(shotSkill, dir);
                    targetEnt = null;
                }
            }

           
        }

    }

    private void skillShot(string skillName, Vector2 dir)
    {

        if (isNotServer)
            return;

        // The skill data lookup and request run 0.5 seconds later, with the owner cast to
        // AssetsPoint as the request target.
        invoke(delegate
        {
            SkillData skillData = data.getSkillData(skillName);
            AssetsPoint assetsPoint = owner as AssetsPoint;
            bossUseSkill(skillData, assetsPoint, dir);
        }, 0.5f);

    }

    private void setupOtherPlayerList()
    {
        if (otherPlayers == null)
        {
            if(myGame.playerInfos != null)
            {
                List<Player> list = new List<Player>();
                for (int c = 0; c < myGame.playerInfos.Length; c++)
                {
                    // A neutral minion lists every player, its own owner included; otherwise the
                    // owner is left out.
                    if (myGame.playerInfos[c].ent != owner || isNeutral)
                    {
                        list.Add(myGame.playerInfos[c].ent);
                    }
                }
                otherPlayers = list.ToArray();
            }
        }
    }

    protected void bossUseSkill(SkillData skill, AssetsPoint target, Vector2 dir)
    {
        // No request is made while the game has control locked.
        if (myGame.isLockControl)
            return;

        UseSkillRequest request = new UseSkillRequest();
        request.skill = skill;
        request.target = target;
        request.dir = dir;
        useSkill(request);
    }

    public void useSkill(UseSkillRequest request)
    {
        // A new request is ignored while a cast is still running; tempReqTimer is reset to 0.1 on
        // every accepted call.
        if (isActing == false)
        {
            tempReqTimer = 0.1f;
            useSkillCheck(request);
        }
    }

    private void useSkillCheck(UseSkillRequest request)
    {

        if (isNotServer)
            return;

        if (canUseSkill(request, false) == false)
            return;


        // Runs on every client, so all of them store the request and play the same act timeline.
        Rpc_useSkill(request);
    }

    [ClientRpc]
    void Rpc_useSkill(UseSkillRequest request)
    {

        var sData = request.skill;
        if (request.skill.castWay == CastWay.Dir)
        {
            // Only direction-cast skills turn the minion toward the requested direction.
            forward = request.dir;
        }

        useSkillRequest = request;
        isActing = true;

        if (onUseSkill != null)
        {
            onUseSkill(request);
        }

        actTimer.play(sData.actTimeArr);
    }


    void doUseSkill()
    {
        myGame.battleModule.useSkill(this, useSkillRequest);
    }

    /// <summary>
    /// Clears the acting flag before resubmitting a queued tempUseSkillReq, because useSkill would
    /// otherwise reject it.
    /// </summary>
    void endUseSkill()
    {
        isActing = false;
        useSkillRequest = null;
        if (tempUseSkillReq != null)
        {
            useSkill(tempUseSkillReq);
            tempUseSkillReq = null;
        }
    }

    public virtual bool canActing()
    {
        if (isDead)
        {
            return false;
        }

        if (isActing)
        {
            return false;
        }

        return true;
    }

    bool canUseSkill(UseSkillRequest request, bool showMsg)
    {
        if (!canActing())
        {
            return false;
        }
        return true;
    }


    void onActPhase(int phase)
    {
        if (phase == 2)
        {
            // The battle module has to receive the request before endUseSkill nulls it, which is
            // why these two calls run in this order.
            if(useSkillRequest != null)
            {
                doUseSkill();
                endUseSkill();
            }
        }
    }

    protected override void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp)
    {
        base.onHurt(attackInfo, beforeHp, afterHp);
        string sName = "char_hurt_hitWall";
        playSound(sName);
    }


}
