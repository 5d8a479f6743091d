/// <summary>
/// 王的僕從(冰龍的守衛)
/// </summary>
public class ServantMinion : CreatureMinion
{
    public bool isRunDeadEvent = true;//false:死亡時不跑死亡事件,直接消失

    protected override void onDead()
    {
        // When false, the base death handling is skipped entirely and the object is only
        // destroyed.
        if (isRunDeadEvent)
        {
            base.onDead();
        }
        else
        {
            destroy();
        }
    }
}
