/*
 * Animates a Door from several visual variants in animObject. Only the variant at door.viewSelect
 * stays active, and it supplies the Animator, taken from the variant itself or from its children;
 * the rest are hidden. The door's trigger and hurt events then fire t_trigger and t_hurt on that
 * Animator when one was found.
 */
using UnityEngine;

public class DoorView : AssetsPointView
{
    private Animator anim;

    public GameObject[] animObject;

    protected Door door;

    protected override void start()
    {
        base.start();

        door = target as Door;
        door.onTriggerAct += onTrigger;
        door.onHurtAct += onHurt;

        for (int i = 0; i < animObject.Length; i++)
        {
            if(i == door.viewSelect)
            {
                anim = animObject[i].GetComponent<Animator>();
                if (anim == null)
                {
                    anim = animObject[i].GetComponentInChildren<Animator>();
                }
            }
            else
            {
                animObject[i].SetActive(false);
            }
        }
    }

    private void onTrigger()
    {
        if (anim)
        {
            anim.SetTrigger("t_trigger");
        }
    }

    private void onHurt(AttackInfo atkInfo, float beforeHp, float afterHp)
    {
        if (anim)
        {
            anim.SetTrigger("t_hurt");
        }
    }
}
