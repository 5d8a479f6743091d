/*
 * Makes a minion that, when killed by a player, fires its follow-up skill from where it died, in
 * the direction of the last hit. It is placed in camp 99 on awake.
 */
using UnityEngine.Networking;
using UnityEngine;

public class FireRockMinion : Minion
{
    public FireRockMinion()
    {

    }

    Vector2 lastAttackDir;

    protected override void awake()
    {
        base.awake();
        Networkcamp = 99;
    }

    protected override void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp)
    {
        base.onHurt(attackInfo, beforeHp, afterHp);
        lastAttackDir = attackInfo.attackDir;
    }

    protected override void onDead()
    {
        // Fires only on the server, only when nextSkill is set, only when the last attacker was a
        // Player, and only when lifeTime is not -1. The shot is credited to that player.
        Player lastPlayer = lastAttacker as Player;

        if (base.isServer && !string.IsNullOrEmpty(skill.nextSkill) && lastPlayer != null && lifeTime != -1)
        {
            SkillData sd = data.getSkillData(skill.nextSkill);

            UseSkillRequest ps = new UseSkillRequest();
            ps.skill = sd;
            ps.skillPos = 0;
            ps.dir = lastAttackDir;
            ps.pos = pos;
            myGame.battleModule.doShoot(lastPlayer, ps);

        }
        base.onDead();
    }


}
