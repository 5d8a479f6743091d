/*
 * Gives players a named buff while they stand in its collider, or, in hit mode, gives the buff to
 * any player who damages it. On the server the listener, filtered to Player, adds the buff on
 * enter and removes it on exit. Each step is gated by the creature's onEnterEntity or onExitEntity
 * answer. On destruction it removes the buff from everyone still inside, and onDramaStart just
 * shows the effect object.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class WaterWell : AssetsPoint
{
    protected string buffName;

    [ShowInInspector("coll")]
    public ColliderListener coll;

    /// <summary>
    /// When true, start leaves the enter and exit callbacks unset and onHurt hands out the buff
    /// instead, so the two modes never run together.
    /// </summary>
    protected bool isGiveBuffByHit = false;     //是否以被打給與buff

    [ShowInInspector("特效")]
    public GameObject myEffect;

    protected override void awake()
    {
		base.awake();
	}

	protected override void start()
	{
        base.start();

        //只有伺服器可以決定生怪跟刷東西
        if (this.isServer && this.coll)
        {
            // Callbacks are wired only on the server, so clients never add or remove these buffs
            // through this listener.
            coll.type = typeof(Player);

            if (!this.isGiveBuffByHit)
            {
                coll.onEnter = onEnter;
                coll.onExit = onExit;
            }
        }
		
	}

    
    protected override void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp)
    {

        if (this.isServer && this.isGiveBuffByHit)
        {
            //是伺服器且被打到
            Buff buff = myGame.buffModule.createBuff(this.buffName,null ,0, 99);
            // Only player attackers get the buff; other attackers are skipped, and base.onHurt
            // still runs either way.
            Player attacker = attackInfo.owner as Player;
            if (attacker != null)
            {
                attacker.addBuff(buff);
            }
        }

        //產生被攻擊的相關特效處理
        base.onHurt(attackInfo, beforeHp, afterHp);
    }

    /// <summary>
    /// 劇情播放預備
    /// </summary>
    public void onDramaStart()
    {
        if (this.myEffect)
        {
            this.myEffect.SetActive(true);
        }
    }

    void onEnter(object obj)
    {
        //是否有buff
        Creature crt = obj as Creature;
        // The buff is added only when the creature accepts this entity as newly entered.
        if (crt.onEnterEntity(this, 0))
        {
            this.addBuffToEnt(crt);
        }

    }
    void onExit(object obj)
    {
        //是否有buff
        Creature crt = obj as Creature;
        if (crt.onExitEntity(this))
        {
            this.removeBuffFromEnt(crt);
        }
    }

    //當范圍內的生物進入與脫離
    private void addBuffToEnt(Creature crt)
    {
        if(!string.IsNullOrEmpty(this.buffName))
        {
            Buff newBuff = myGame.buffModule.createBuff(this.buffName, null, 0, 99);
            crt.addBuff(newBuff);
        }
    }
    //當范圍內的生物進入與脫離
    private void removeBuffFromEnt(Creature crt)
    {
        if (!string.IsNullOrEmpty(this.buffName))
        {
            crt.removeBuff(this.buffName);
        }
    }
    protected override void onDestroy()
    {
        base.onDestroy();

        //在destroy的時候移除所有在sensor的怪物buff
        if (this.coll)
        {          
            // Creatures still in the listener's list get the same exit handling as onExit, so none
            // keeps the buff once the well is gone.
            foreach (object obj in this.coll.list)
            {
                //是否有buff
                Creature crt = obj as Creature;
                if (crt)
                {
                    if (crt.onExitEntity(this))
                    {
                        this.removeBuffFromEnt(crt);
                    }
                }
            }
        }
    }
    
    #region UNetVersion

    void UNetVersion()
    {
    }
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool wroteSyncVarDirty = false;
        bool result;
        {
            result = (base.OnSerialize(writer, forceAll) || wroteSyncVarDirty);
        }
        return result;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
    #endregion
}
