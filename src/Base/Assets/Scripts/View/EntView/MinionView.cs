/*
 * Animates a minion through its Animators, taken from its children when none are assigned. If
 * hasOnHurtAnim is set, a hit sets b_hurt on all of them and clears it after the hit's hurtTime
 * unless the minion has died. Death clears b_hurt and fires t_dead 0.1 s later if hasDeadAnim is
 * set. At start, minionTip is dimmed for non-Orc players. An identifying minion seen by the
 * matching hero gets saturation 1 when it is the player's own and 0.5 otherwise.
 */
using UnityEngine;

public class MinionView : AssetsPointView
{
    public Animator[] anims;

    public SpriteRenderer minionTip;

    //有受傷則需要的動作
    public bool hasOnHurtAnim;

    //有死亡則需要的動作
    public bool hasDeadAnim = true;

    [ShowInInspector("是否敵我辨識")]
    public bool isIdentify;

    [ShowInInspector("認證角色", "isIdentify", true)]
    public Hero identifyHero;

    [ShowInInspector("顏色資料", "isIdentify", true)]
    public ObjColorVarity identifyOV;

    protected override void start()
    {
        base.start();

        if (anims.Length == 0)
        {
            anims = GetComponentsInChildren<Animator>();
        }

        ap.onDeadAct += onDead;
        ap.onHurtAct += onHurt;

        if(minionTip != null && myGame.player.hero != Hero.Orc)
        {
            minionTip.color = new Color(1, 1, 1, 0.5f);
        }

        if(isIdentify && myGame.player.hero == identifyHero)
        {
            if(myGame.player == ap.owner)
            {
                identifyOV.customSat = 1f;
            }
            else
            {
                identifyOV.customSat = 0.5f;
            }
        }
    }

    private void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp)
    {
        if (anims.Length > 0 && hasOnHurtAnim)
        {
            if (hasOnHurtAnim)
            {
                for (int i = 0; i < anims.Length; i++)
                {
                    anims[i].SetBool("b_hurt", true);
                }
            }

            float time = attackInfo.hurtTime;

            // The wait is at least 0.1 s; e.g. a hurtTime of 0.05 or 0 still waits 0.1 s before
            // b_hurt is cleared.
            if(time <= 0.1f)
            {
                time = 0.1f;
            }

            invoke(endHurt, time);
        }
    }

    private void endHurt()
    {
        if (hasOnHurtAnim)
        {
            if (ap.isDead == false)
            {
                for (int i = 0; i < anims.Length; i++)
                {
                    anims[i].SetBool("b_hurt", false);
                }
            }
        }
    }

    private void onDead()
    {
        if (anims.Length > 0)
        {
            if (hasOnHurtAnim)
            {
                for (int i = 0; i < anims.Length; i++)
                {
                    anims[i].SetBool("b_hurt", false);
                }
            }

            invoke(() =>
            {
                if (hasDeadAnim)
                {
                    for (int i = 0; i < anims.Length; i++)
                    {
                        anims[i].SetTrigger("t_dead");
                    }
                }
            }, 0.1f);
        }
    }
}
