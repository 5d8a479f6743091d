/*
 * Makes a minion whose maximum HP scales with the number of active players, which changes its HP
 * by hpReduceRate each frame while alive, and which casts its follow-up skill on death.
 */
using UnityEngine;

public class KnightMonumentMinion : ThornMinion
{
    protected float hpReduceRate;
	public KnightMonumentMinion()
    {

    }

    protected override void awake()
    {
        base.awake();

        int count = myGame.activePlayerCount;
        // Adds 75 HP for each active player beyond the first, capped at 225. For example, a base
        // of 100 with 3 players gives 250, which is capped to 225.
        hpMax = hpMax + (75 * (count - 1));
        if (hpMax > 225)
        {
            hpMax = 225;
        }
    }

    protected override void update()
    {
        base.update();
        updateRecoverHP();
    }


    protected override void onDead()
    {

        if (lifeTime != -1)
        {
            doAttack();
        }

        base.onDead();
        
    }

    private void doAttack()
    {
        // The follow-up skill needs both a nextSkill name and an owner, which becomes the request
        // target. It is cast upward and credited to the last attacker when there is one, otherwise
        // to the minion itself.
        if (string.IsNullOrEmpty(skill.nextSkill) == false
            && owner)
        {
            SkillData sd = data.getSkillData(skill.nextSkill);
            UseSkillRequest req = new UseSkillRequest();
            req.skill = sd;
            req.target = owner as AssetsPoint;
            req.dir = Vector2.up;
            if (lastAttacker != null)
            {
                myGame.battleModule.useSkill(lastAttacker, req);
            }
            else
            {
                myGame.battleModule.useSkill(this, req);
            }
        }
    }

    protected void updateRecoverHP()
    {
        if (hp > 0)
        {
            hp += hpReduceRate * Time.deltaTime;
        }
    }

}
