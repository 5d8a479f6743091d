/*
 * Plays t_hurt and t_dead on the first Animator found on this object or its children when ap
 * reports hurt or death. hasHurtAnim and hasDeadAnim switch each one off.
 */
using UnityEngine;

public class NormalObjectView : AssetsPointView
{
    protected Animator anim;

    public bool hasHurtAnim = true;

    public bool hasDeadAnim = true;

    protected override void start()
    {
        base.start();

        ap.onHurtAct += onHurt;

        ap.onDeadAct += onDead;

        anim = GetComponentInChildren<Animator>();
    }

    private void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp)
    {
        if (anim && hasHurtAnim)
        {
            anim.SetTrigger("t_hurt");
        }
    }

    private void onDead()
    {
        if (anim && hasDeadAnim)
        {
            anim.SetTrigger("t_dead");
        }
    }
}
