/*
 * Plays t_attack on every Animator listed by MinionView whenever the CreatureMinion reports a
 * skill with data. The callback is hooked by assignment in start, so it replaces any handler set
 * before.
 */
using UnityEngine;

public class CreatureMinionView : MinionView {

    private CreatureMinion creatureMinion;

    protected CharacterAnimAdapter charAnim;

    protected override void start()
    {
        base.start();

        creatureMinion = target as CreatureMinion;
        creatureMinion.onUseSkill = onUseSkill;
    }

    private void onUseSkill(UseSkillRequest request)
    {
        SkillData skillData = request.skill;
        if (skillData != null)
        {
            for (int i = 0; i < anims.Length; i++)
            {
                anims[i].SetTrigger("t_attack");
            }
        }
    }

    protected override void update()
    {
        base.update();
    }
}
