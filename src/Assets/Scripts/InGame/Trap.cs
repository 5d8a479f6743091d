/*
 * A trap creature. Its collider listener starts at size zero and grows to the skill's size, or to
 * its own collider size, after delayTime, and the trap hides from other players after
 * delayHideTime. When a creature enters, the server decides whether it triggers, optionally
 * through the battle filter, and broadcasts Rpc_onEnter. Each receiving client then applies the
 * skill buff, fires onTriggerAct and plays a sound. The server alone deals customSkillName damage
 * and kills one-shot traps, and where isMine holds, triggerDropItemList is dropped.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class Trap : Minion
{
    public float buffRate = 0.5f;

    [ShowInInspector("延遲時間")]
    public float delayTime;

    [ShowInInspector("是否對所有人顯示")]
    public bool allVisiable;

    [ShowInInspector("是否為一次性")]
    public bool isOnce;

    [ShowInInspector("是否過濾敵我")]
    public bool isCamp;

    [ShowInInspector("觸發時掉落(如果死亡時會掉的話就不需要填)")]
    public ItemEntry[] triggerDropItemList;

    protected string customSkillName;

    public Action onTriggerAct;

    [ShowInInspector("coll")]
    public ColliderListener coll;

    [ShowInInspector("可供躲藏")]
    public bool isBush;

    [ShowInInspector("草叢(音效)")]
    public bool isBushSound;

    /** 渲染隱藏用 **/
    private bool _isHide = false;
    protected float delayHideTime = 1.0f;

    private float initCollSize;         //陷阱初始大小

    private static int kRpcRpc_onEnter;
    
    /// <summary>
    /// Schedules setupRim, the step that gives the listener its working size, for delayTime seconds
    /// after wake.
    /// </summary>
    protected override void awake()
    {
        base.awake();

        //陷阱是顯示的，延遲時間後才會出現
        base.invoke(this.setupRim, delayTime, 0.0f);
    }

	//為了先處理陷阱 在建立 coll
    protected override void start()
    {
        base.start();

        if (this.coll)
        {
            Collider2D collider = this.GetComponent<Collider2D>();
            if (collider is CircleCollider2D)
            {
                // initCollSize is the fallback listener size: a circle's radius, or twice a box's
                // width, so a width of 1.5 gives 3.
                this.initCollSize = (collider as CircleCollider2D).radius;
            }
            else if (collider is BoxCollider2D)
            {
                this.initCollSize = (collider as BoxCollider2D).size.x * 2f;
            }
        }

        if (this.coll)
        {
            // Starts at size zero so nothing can trigger before setupRim runs.
            coll.size = 0.0f;
            coll.onEnter = onEnter;
        }

        //若小於等於0就不計算隱藏時間
        if(this.delayHideTime > 0)
        {
            //延遲一秒(建立完成)
            this.invoke(delegate
            {
                // Once this flag is set, isVisible hides the trap from every player except its
                // owner.
                _isHide = true;
            } , this.delayHideTime ,0);
        }

        //若該陷阱為烤肉架，請播放相關音效
        if (this.customSkillName == "campfire_hit")
        {
            SoundRequest req = new SoundRequest();
            req.name = "object_fireCombustion_loop";
            req.ent = this;
            req.isLoop = true; 

            soundMod.play(req);   
        }
    }
    void setupRim()
    {
        if (this.coll && this.skill!=null)
        {
            coll.size = this.skill.size;
        }
        else if (this.coll)
        {
            coll.size = this.initCollSize;
        }
    }
    public override bool isVisible
    {
        get
        {
            if (this.isDead)
            {
                return true;
            }
            if (this.allVisiable)
            {
                return true;
            }
            // Order matters: dead traps and allVisiable traps always show, and non-owners see the
            // trap only until _isHide turns true.
            if (owner != this.myGame.player)
            {
                return !_isHide;
            }
            return true;
        }
    }
    void onEnter(object _obj)
    {
        if (this.isDead)
        {
            return;
        }

        // The argument is treated as a GameObject, and its Entity component is fetched from it.
        GameObject ggg = _obj as GameObject;
        Entity ent = ggg.GetComponent<Entity>();
        if (ent && ent is Creature)
        {
            Creature crt = ent as Creature;
            // Creatures marked isAttackBack never set the trap off.
            if (crt.isAttackBack)
            {
                return;
            }
            if (this.isServer)
            {
                //過濾陣營同陣營不爆炸
                if (this.isCamp)
                {
                    // With isCamp set, only creatures the battle filter accepts against this
                    // trap's skill trigger it; all others return here.
                    if (myGame.battleModule.filter(this, crt, this.skill))
                    {
                        if (crt)
                        {
                            //處理爆炸
                            CallRpc_onEnter(crt.gameObject);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                //不過濾直接爆炸
                else
                {
                    if (crt)
                    {
                        //處理爆炸
                        CallRpc_onEnter(crt.gameObject);
                    }
                }
            }
        }
    }
    

    [ClientRpc]
    void Rpc_onEnter(GameObject crtObj)
    {
        // Returns when the sent object can't be resolved on this client.
        if (crtObj == null)
        {
            return;
        }
        Creature crt = crtObj.GetComponent<Creature>();

        //2018.11.30  技能產生

        myGame.battleModule.applySkillBuff(this.skill, this.owner, crt);
        if (this.onTriggerAct != null)
        {
            this.onTriggerAct();
        }

        //播放爆炸音效
        if (this.isBushSound)
        {
            //內建草叢音效

            SoundRequest req = new SoundRequest();
            // The built-in grass sound is used instead of any skill hurtSound whenever isBushSound
            // is set.
            req.name = "object_grassWall_touch";
            req.pos = this.pos;

            soundMod.play(req);
        }
        else if (this.skill != null && !string.IsNullOrEmpty(this.skill.hurtSound))
        {
        
            //播放技能系統設定的音效
            SoundRequest req = new SoundRequest();
            req.name = this.skill.hurtSound;
            req.pos = this.pos;
            req.volume = this.skill.hurtSoundVolume;

            soundMod.play(req);
        }

        // Damage is dealt only on the server, using level 0 of the custom skill and a knockback of
        // 0.25 along the direction from the trap to the creature.
        if (isServer && !string.IsNullOrEmpty(this.customSkillName))
        {
            AttackInfo attackInfo = new AttackInfo();
            SkillData skillData = data.getSkillData(this.customSkillName, 0);
            attackInfo.skill = skillData;

            Vector2 dir = crt.pos - this.pos;

            attackInfo.attackBackPower = 0.25f;
            attackInfo.attackDir = dir;

            crt.hurt(attackInfo);
        }

		//一次性的陷阱直接刪除
        if (isOnce && isServer)
        {
            // One-shot traps die only on the server, after the buff and the damage above have been
            // applied.
            dead();
        }

        //如果是自己的地雷
        if (this.isMine)
        {
            //掉落陷阱
            this.dropItems(triggerDropItemList);
        }
    }

    #region UNetVersion

    void UNetVersion()
    {
    }


    /// <summary>
    /// Client-side entry point for the RPC: it reads the target GameObject and calls Rpc_onEnter on
    /// this trap.
    /// </summary>
    protected static void InvokeRpcRpc_onEnter(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            UnityEngine.Debug.LogError("RPC Rpc_onEnter called on server.");
            return;
        }
        ((Trap)obj).Rpc_onEnter(reader.ReadGameObject());
    }

    
    public void CallRpc_onEnter(GameObject crtObj)
    {
        if (!NetworkServer.active)
        {
            UnityEngine.Debug.LogError("RPC Function Rpc_onEnter called on client.");
            return;
        }

        // Writes the RPC header (type 2 is UNet's RPC message type), the id registered in the
        // static constructor, this object's netId and then the creature, in the order the invoker
        // reads them back.
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)Trap.kRpcRpc_onEnter);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(crtObj);
        SendRPCInternal(networkWriter, 0, "Rpc_onEnter");
    }

    static Trap()
    {
        // Registers the RPC id with its invoker; server and clients must use the same id for the
        // message to reach Rpc_onEnter.
        Trap.kRpcRpc_onEnter = 801856349;
        NetworkBehaviour.RegisterRpcDelegate(typeof(Trap), Trap.kRpcRpc_onEnter, new NetworkBehaviour.CmdDelegate(Trap.InvokeRpcRpc_onEnter));
        NetworkCRC.RegisterBehaviour("Trap", 0);
    }

    /// <summary>
    /// Trap has no synchronized fields of its own, so the result is just the base class's dirty
    /// flag.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool result = default(bool);
        bool flag = base.OnSerialize(writer, forceAll);
        return result || flag;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
    #endregion
}
