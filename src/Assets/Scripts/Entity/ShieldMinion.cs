/*
 * Minion that copies its owner's position and facing each frame, after the base update, while the
 * synced followOwner flag is set and an owner exists. It calls onBlockAct after each base hurt
 * handling.
 */
using System;
using UnityEngine.Networking;

/// <summary>
/// 跟著主人的盾牌,擋下攻擊
/// </summary>
public class ShieldMinion : Minion
{
    [SyncVar]
    public bool followOwner;
    public Action onBlockAct;

    public bool NetworkfollowOwner { set { followOwner = value; } get { return followOwner; } }

    protected override void update()
    {
        base.update();
        if (followOwner && owner)
        {
            pos = owner.pos;
            forward = owner.forward;
        }
    }

    protected override void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp)
    {
        base.onHurt(attackInfo, beforeHp, afterHp);
        if (onBlockAct != null)
        {
            onBlockAct();
        }
    }
}
