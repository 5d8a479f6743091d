/*
 * Keeps a creature's list of timed status effects ("buffs") and turns them into synchronized stat
 * modifiers and flags that other code reads. The server alone decides which buffs are added,
 * stacked, excluded or removed, then mirrors each change to clients through ClientRpc calls. Both
 * sides age buffs every frame and drop entries marked dead. On the server, every add or removal
 * calls refreshBuff, which reruns the registered recompute callbacks for that buff's effect types,
 * and the results reach clients through SyncVar fields. Each side also spawns and destroys the
 * small follower hint objects attached to buffs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Networked sub-module that owns the buff list and aggregated modifiers of the Creature it is
/// attached to.
/// </summary>
public class BuffSubModule : SubModule {
    /// <summary>
    /// Owner cast once in start; later methods assume that cast succeeded.
    /// </summary>
    Creature crt;
    /// <summary>
    /// 必须是同步的 不然本地玩家死亡效果 在服务端先自动移除 传到本地时 服务端已无死亡效果
    /// </summary>
    public List<Buff> buffList = new List<Buff>();

    /// <summary>
    /// Every SyncVar below is recomputed from scratch on the server by one of the refresh
    /// callbacks, so it always reflects the current buff list rather than a running total.
    /// </summary>
    [SyncVar]
    public int hpMaxAdd;
    [SyncVar]
    public float speedMagni = 1;
    [SyncVar]
    public float speedAdd;
    [SyncVar]
    public float spSpendMagni = 1;
    [SyncVar]
    public float hurtAdd;
    [SyncVar]
    public float hurtMagni = 1;
    [SyncVar]
    public float hurtPercentReduce = 1;
    [SyncVar]
    public float attackBackBearMagni = 1;
    [SyncVar]
    public float collideWallAdd;
    [SyncVar]
    public float collideWallMagni = 1;

    [SyncVar]
    public float magnetForce;
    [SyncVar]
    public float magnetRange;

    public bool isHidingEffect;
    /// <summary>
    /// Fixed ten slots of follower hints; when all are taken, createElfFollow spawns nothing for a
    /// new buff.
    /// </summary>
    public ElfFollow[] elfFollowList = new ElfFollow[10]; 

    public string surroundBuff;
    [SyncVar]
    public int surroundBuffAcc;
    [SyncVar]
    public int surroundBuffAccLimit = 99;
    [SyncVar]
    public float surroundBuffRange;
    [SyncVar]
    public float surroundBuffRate;


    [SyncVar]
    public float statureSize = 1;

    public string footprintName;
    public byte footprintLevel;
    [SyncVar]
    public bool hasSmokeBuff;
    [SyncVar]
    public byte smokeBuffAcc;

    [SyncVar]
    public bool isEndure;
    [SyncVar]
    public bool isStealth;
    [SyncVar]
    public bool isFreeze;
    [SyncVar]
    public bool isImprisonment;
    [SyncVar]
    public bool isSilence;
    [SyncVar]
    public bool isBlunt;
    [SyncVar]
    public bool isStun;

    /// <summary>
    /// Pairs of effect type and recompute callback, filled only on the server in start, so
    /// refreshBuff does nothing on clients.
    /// </summary>
    List<BuffChangeAct> effectActList = new List<BuffChangeAct>();
    /// <summary>
    /// The temp fields carry context from refreshBuff into the parameterless foreachEffect
    /// overloads and the callbacks, so they are only meaningful during a refreshBuff call.
    /// </summary>
    BuffType tempBuffType;
    BuffEffectHint tempBufHintfType;
    Buff tempChangeBuff;
    Buff tempIgnoreBuff;
    Buff tempBuff;

    void syncAddBuff(Buff buff) {        
        CallRpc_syncAddBuff (buff);
    }
    public void CallRpc_syncAddBuff(Buff buff) { Rpc_syncAddBuff(buff); }
    [ClientRpc]
    void Rpc_syncAddBuff(Buff buff) {
        Buff findBuff = null;

        if (!isServer) {
            bool isExist = false;
            for (int i = 0; i < buffList.Count; i++) {
                if (buffList [i].name == buff.name) {
                    findBuff = buffList [i];

                    buffList [i] = buff;
                    isExist = true;
                    break;
                }
            }
            if (!isExist) {
                buffList.Add (buff);
            }
        }

        //删除本地物理buffeff
        if ( findBuff != null && findBuff.data.buffEffectElf != buff.data.buffEffectElf ) {
            destroyElfFollow(findBuff);            
        }
        createElfFollow (buff);
    }

    protected override void start() {
        base.start();
        crt = (Creature)owner;

        // Callbacks are registered only on the server; clients receive the results through
        // SyncVars instead of recomputing them.
        if(isServer) {
            registerAct(BuffType.SpeedChange, refreshSpeedMagni);
            registerAct(BuffType.HurtMagni, refreshHurtMagni);
            registerAct(BuffType.Magnet, refreshBlackHoleForce);
            registerAct(BuffType.StatureChange, refreshStatureChange);
            registerAct(BuffType.AttackBackBear, refreshAttackBackBear);
            registerAct(BuffType.CollideWallDamage, refreshCollideWallDamage);
            registerAct(BuffType.SurroundBuff, refreshSurroundBuff);
            registerAct(BuffType.Footprint, refreshFootprint);
            registerAct(BuffType.Titanium, refreshTitanium);
            registerAct(BuffType.Freeze, refreshFreeze);
            registerAct(BuffType.Imprisonment, refreshImprisonment);
            registerAct(BuffType.Silence, refreshSilence);
            registerAct(BuffType.Blunt, refreshBlunt);
            registerAct(BuffType.Stun, refreshStun);
            registerAct(BuffType.Stealth, refreshStealth);
            registerAct(BuffType.ScaleSpSpend, refreshScaleSpSpendMagni);
            registerAct(BuffType.AddValueMax, refreshAddValueMax);
        }
    }

    void registerAct(BuffType type, Action act) {
        BuffChangeAct temp = new BuffChangeAct();
        temp.type = type;
        temp.act = act;
        effectActList.Add(temp);
    }

    /// <summary>
    /// Iterates backwards so RemoveAt does not skip the next element. Each side expires timed buffs
    /// on its own clock, and no removal RPC is sent for expiry. Only the server ticks periodic
    /// effects and calls endBuff to recompute stats without the removed buff.
    /// </summary>
    protected override void update() {
        base.update();

        for (int i = buffList.Count - 1; i >= 0; i--) {
            Buff buff = buffList[i];
            bool deadOrDied;
            if (buff.dead) {
                deadOrDied = true;
            } else {
                deadOrDied = updateBuffLifeTime(buff);
            }

            if (isServer) {
                if (deadOrDied) {
                    buffList.RemoveAt(i);
                    destroyElfFollow(buff);
                    // The buff has already left the list, and endBuff also ignores it explicitly.
                    // The refresh therefore rebuilds stats from the remaining buffs only.
                    endBuff(buff);
                } else {
                    updateBuff(buff);
                }
            } else {
                if (deadOrDied) {
                    buffList.RemoveAt(i);
                    destroyElfFollow(buff);
                }
            }
        }
    }



    /// <summary>
    /// No-op when the buff is absent or already at that level. endBuff recomputes stats without the
    /// buff, the level changes, and beginBuff with addAcc 0 recomputes with it. A zero addAcc means
    /// RecoverWhenGetBuff grants nothing for this change.
    /// </summary>
    public void setBuffAcc(string buffName, int acc) {
        Buff buff = getBuff(buffName);
        if (buff != null && buff.acc != acc) {
            endBuff(buff);
            buff.acc = acc;
            beginBuff(buff, 0);
            syncAddBuff(buff);
        }
    }

    public bool hasBuff(string buffName) {
        return getBuff(buffName) != null;
    }

    public Buff getBuff(string buffName) {
        foreach (Buff b in buffList) {
            if (b.name == buffName) {
                return b;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns -1 for a missing buff so callers can tell it apart from a present buff at level 0.
    /// </summary>
    public int getBuffAcc(string buffName) {
        Buff buff = getBuff(buffName);
        if (buff != null) {
            return buff.acc;
        }
        return -1;
    }

    /// <summary>
    /// True if any active buff uses the given head hint name.
    /// </summary>
    public bool checkBuffHintHead(string headHintName) {
        foreach (Buff b in buffList) {
            if (b.data.headHintName == headHintName) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Server-only entry point for adding a buff. It can be rejected in three ways: the buff is
    /// marked removeWhenStopDamage and the round is not GameStart; an existing buff lists it as
    /// excluded; or a non-stacking buff of the same name already exists, which only has its
    /// lifetime reset.
    /// </summary>
    public void addBuff(Buff buff) {
        if (isNotServer) {
            return;
        }

        if (buff == null) {
            Debug.LogError("add null buff!!");
            return;
        }

        if (buff.data.removeWhenStopDamage) {
            if(myGame.ruleModule.roundState != RoundState.GameStart) {
                return;
            }
        }

        foreach (Buff b in buffList) {
            if (b.data.excludeBuffs == null) continue;
            foreach (string str in b.data.excludeBuffs) {
                if (str == buff.name) {
                    return;
                }
            }
        }

        // The new buff's exclusions kill existing buffs. They are only marked dead here, and
        // update removes them and calls endBuff on a later frame.
        if (buff.data.excludeBuffs != null) {
            foreach (Buff playerBuff in buffList) {
                foreach (string str in buff.data.excludeBuffs) {
                    if (str == playerBuff.name) {
                        playerBuff.dead = true;
                        syncRemoveBuff(playerBuff.data);
                    }
                }
            }
        }

        // acc is a zero-based level, and the incoming buff brings acc+1 levels. Example: existing
        // acc 1 plus incoming acc 0 gives 2. With 3 entries in data.effects the cap is index 2,
        // and it is further capped by the incoming accLimit. The lifetime always resets and the
        // caster is replaced, even when the level cannot rise.
        if (buff.data.allowAcc) {
            foreach (Buff b in buffList) {
                if (b.name == buff.name) {
                    int oldAcc = b.acc;
                    int newAcc = b.acc + buff.acc + 1;
                    int effectCount = b.data.effects.Length;

                    b.caster = buff.caster;

                    if (newAcc > effectCount - 1) {
                        newAcc = effectCount - 1;
                    }

                    if (newAcc > buff.accLimit) {
                        newAcc = buff.accLimit;
                    }

                    b.lifeTime = 0;

                    // Old contributions are removed before acc changes. beginBuff then re-adds the
                    // buff, with addAcc as the number of levels actually gained.
                    if (oldAcc < newAcc) {
                        endBuff(b);
                        b.acc = newAcc;
                        syncAddBuff(b);
                        beginBuff(b, newAcc - oldAcc);
                    }
                    return;
                }
            }
        } else {
            foreach (Buff b in buffList) {
                if (b.name == buff.name) {
                    //再添加则只刷新时间
                    b.lifeTime = 0;
                    syncAddBuff(b);
                    return;
                }
            }
        }
        //不同buff或可叠加.
        buffList.Add(buff);
        syncAddBuff(buff);

        // A new buff counts all its levels as gained, for example acc 0 gives addAcc 1.
        beginBuff(buff, buff.acc + 1);
    }

    /// <summary>
    /// Applies one-shot effects of a buff that was just added or raised by addAcc levels, then
    /// recomputes the aggregate stats including it. Evolution and extra-buff effects reenter
    /// addBuff recursively.
    /// </summary>
    void beginBuff(Buff buff, int addAcc) {
        foreach (BuffEffectData effect in buff.effects) {
            switch (effect.buffType) {
                // Replaces this buff with the named buff, which keeps the same caster: the current
                // one is marked dead and a removal RPC is sent.
                case BuffType.BuffEvolution: {
                        Buff newBuff = myGame.buffModule.createBuff(effect.str, buff.caster, 0, 99);
                        buff.dead = true;
                        syncRemoveBuff(buff.data);
                        addBuff(newBuff);

                        break;
                    }
                case BuffType.ExtraAddBuff: {
                        if(isServer){
                            // The chance roll is made only on the server. Example: rate 0.3 adds
                            // the extra buff when the roll is below 0.3.
                            float rate = MyUtility.random(0f, 1f);
                            if (effect.rate > rate) {
                                Buff newBuff = myGame.buffModule.createBuff(effect.str, buff.caster, 0, 99);
                                if (newBuff != null) {
                                    addBuff(newBuff);
                                }
                            }
                        }

                        break;
                    }
                case BuffType.DOT: {
                        // The b flag makes a periodic DOT or Recover also fire once immediately on
                        // gain.
                        if (effect.b) {
                            applyBuffEffect(buff);
                        }
                        break;
                    }
                case BuffType.Recover: {
                        if (effect.b) {
                            applyBuffEffect(buff);
                        }
                        break;
                    }
            }
        }
        refreshBuff(buff);

        // Slots are indexed by effect.i as hp, sp and shield. Other buffs' RecoverWhenGetBuff
        // effects naming this buff add power times the levels gained, for example power 10 with
        // addAcc 2 gives 20. The new buff itself is excluded.
        float[] recoverValue = new float[3];//hp,sp,shield
        foreachEffect(BuffType.RecoverWhenGetBuff, buff, delegate (BuffEffectData effect) {
            if (effect.needBuff == buff.name) {
                recoverValue[effect.i] += effect.power * addAcc;
            }
        });
        for (int effectType = 0; effectType < recoverValue.Length; effectType++) {
            if (recoverValue[effectType] == 0) continue;
            crt.cure((byte)effectType, recoverValue[effectType], true);
        }

        // New buffs are collected first and added afterwards, because addBuff changes buffList
        // while foreachEffect is still iterating it, and a foreach over a modified List throws.
        List<Buff> getBuffList = new List<Buff>();
        foreachEffect(BuffType.AddBuffWhenGetBuff, buff, delegate (BuffEffectData effect) {
            if (effect.needBuff == buff.name) {
                Buff newBuff = myGame.buffModule.createBuff(effect.str, null, 0, 99);
                getBuffList.Add(newBuff);
            }
        });
        if (getBuffList.Count > 0) {
            foreach (Buff addBuff in getBuffList) {
                this.addBuff(addBuff);
            }
        }
    }

    /// <summary>
    /// Returns true once the lifetime exceeds data.buffTime. A buffTime of 0 or less never expires.
    /// timer drives periodic ticks, while lifeTime is the value addBuff resets on refresh.
    /// </summary>
    bool updateBuffLifeTime(Buff buff) {
        buff.timer += Time.deltaTime;
        buff.lifeTime += Time.deltaTime;

        if (buff.data.buffTime > 0 && buff.lifeTime > buff.data.buffTime) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The tick interval comes from the first DOT or Recover effect. Subtracting rate instead of
    /// zeroing keeps the remainder, for example rate 1 and timer 1.3 applies once and leaves 0.3.
    /// At most one tick fires per frame.
    /// </summary>
    void updateBuff(Buff buff) {
        BuffEffectData[] effects = buff.effects;
        float rate = 0;

        foreach (BuffEffectData effect in effects) {
            if (effect.buffType == BuffType.DOT || effect.buffType == BuffType.Recover) {
                rate = effect.rate;
                break;
            }
        }
        if (rate > 0 && buff.timer >= rate) {
            buff.timer -= rate;
            applyBuffEffect(buff);
        }
    }

    /// <summary>
    /// DOT damage is attributed to the buff's caster and applied only on the server. Recover slot 3
    /// is converted to item money for Player owners, with power truncated to int. Other creatures
    /// get nothing from slot 3.
    /// </summary>
    void applyBuffEffect(Buff buff) {
        BuffEffectData[] effects = buff.effects;
        foreach (BuffEffectData effect in effects) {
            if (effect.buffType == BuffType.DOT) {
                AttackInfo attackInfo = new AttackInfo();
                attackInfo.damage = effect.power;
                attackInfo.owner = buff.caster;
                attackInfo.isDOT = true;
                if(isServer) {
                    crt.hurt(attackInfo);
                }
            }
            if (effect.buffType == BuffType.Recover) {
                if (effect.i != 3) {
                    crt.cure((byte)effect.i, effect.power, true);
                } else {
                    Player p = crt as Player;
                    if (p) {
                        int value = (int)effect.power;
                        p.getItemMoney(value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Server-only removal by name. The BuffData is looked up only to obtain its index, which is
    /// what the RPC carries.
    /// </summary>
    public void removeBuff(string buffName) {
        if (isNotServer) {
            return;
        }
        BuffData buffData = data.buffDataContainer.getBuffData(buffName);
        syncRemoveBuff(buffData);
    }

    void syncRemoveBuff(BuffData buffData) {
        CallRpc_syncRemoveBuff(buffData.index);
    }
    public void CallRpc_syncRemoveBuff(ushort buffIndex) { Rpc_syncRemoveBuff(buffIndex); }
    [ClientRpc]
    void Rpc_syncRemoveBuff(ushort buffIndex) {
        foreach (Buff b in buffList) {
            if (b.data.index == buffIndex) {
                b.dead = true;
                break;
            }
        }
    }

    /// <summary>
    /// Recomputes every stat the buff touches while ignoring it, so its contribution disappears
    /// even if it is still in the list.
    /// </summary>
    void endBuff(Buff buff) {
        refreshBuff(buff, buff);
    }

    /// <summary>
    /// The on* triggers first check locally whether any buff would be affected, so an RPC is sent
    /// only when something will be removed. The RPC handler then marks each matching buff dead on
    /// every client.
    /// </summary>
    public void onHurt() {
        bool needSync = false;
        foreach (Buff b in buffList) {
            if (b.data.removeWhenHurt) {
                needSync = true;
                break;
            }
        }
        if (needSync) {
            CallRpc_onHurt();
        }
    }
    public void CallRpc_onHurt() { Rpc_onHurt(); }
    [ClientRpc]
    void Rpc_onHurt() {
        foreach (Buff b in buffList) {
            if (b.data.removeWhenHurt) {
                b.dead = true;
            }
        }
    }

    public void onSwitchScene() {
        bool needSync = false;
        foreach (Buff b in buffList) {
            if (b.data.removeWhenSwitchScene) {
                needSync = true;
                break;
            }
        }
        if (needSync) {
            CallRpc_onSwitchScene();
        }
    }
    public void CallRpc_onSwitchScene() { Rpc_onSwitchScene(); }
    [ClientRpc]
    void Rpc_onSwitchScene() {
        foreach (Buff b in buffList) {
            if (b.data.removeWhenSwitchScene) {
                b.dead = true;
            }
        }
    }

    public void onDead() {
        bool needSync = false;
        foreach (Buff b in buffList) {
            if (b.data.removeWhenDeath) {
                needSync = true;
                break;
            }
        }
        if (needSync) {
            CallRpc_onDead();
        }
    }
    public void CallRpc_onDead() { Rpc_onDead(); }
    [ClientRpc]
    void Rpc_onDead() {
        foreach (Buff b in buffList) {
            if (b.data.removeWhenDeath) {
                b.dead = true;
            }
        }
    }

    public void onUseSkill() {
        bool needSync = false;
        foreach (Buff b in buffList) {
            if (b.data.removeWhenAttack) {
                needSync = true;
                break;
            }
        }
        if (needSync) {
            CallRpc_onUseSkill();
        }
    }
    public void CallRpc_onUseSkill() { Rpc_onUseSkill(); }
    [ClientRpc]
    void Rpc_onUseSkill() {
        foreach (Buff b in buffList) {
            if (b.data.removeWhenAttack) {
                b.dead = true;
            }
        }
    }
    public void onMove() {
        bool needSync = false;
        foreach (Buff b in buffList) {
            if (b.data.removeWhenMove) {
                needSync = true;
                break;
            }
        }
        if (needSync) {
            CallRpc_onMove();
        }
    }
    public void CallRpc_onMove() { Rpc_onMove(); }
    [ClientRpc]
    void Rpc_onMove() {
        foreach (Buff b in buffList) {
            if (b.data.removeWhenMove) {
                b.dead = true;
            }
        }
    }

    /// <summary>
    /// Runs only the callbacks whose type appears in the changed buff's effects. Each callback
    /// rescans the whole list, skipping ignoreBuff, through the parameterless foreachEffect
    /// overloads, which read tempBuffType and tempIgnoreBuff.
    /// </summary>
    void refreshBuff(Buff changeBuff, Buff ignoreBuff = null) {
        tempChangeBuff = changeBuff;
        tempIgnoreBuff = ignoreBuff;
        foreach (BuffChangeAct buffActTemp in effectActList) {
            tempBuffType = buffActTemp.type;
            if (hasEffect(tempChangeBuff, buffActTemp.type)) {
                buffActTemp.act();
            }
        }
    }
    bool hasEffect(Buff buff, BuffType type) {
        foreach (BuffEffectData effect in buff.effects) {
            if (effect.buffType == type) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Explicit-argument variant that does not touch the temp fields, so it is usable outside
    /// refreshBuff.
    /// </summary>
    void foreachEffect(BuffType type, Buff ignoreBuff, Action<BuffEffectData> act) {
        foreach (Buff b in buffList) {
            if (b == ignoreBuff) {
                continue;
            }
            foreach (BuffEffectData effect in b.effects) {
                if (effect.buffType == type) {
                    act(effect);
                }
            }
        }
    }

    /// <summary>
    /// 此函数只能在refreshbuff内使用
    /// </summary>
    /// <param name="act"></param>
    void foreachEffect(Action<BuffEffectData> act) {
        foreach (Buff b in buffList) {
            if (b == tempIgnoreBuff) {
                continue;
            }
            // tempBuff exposes the buff that owns the current effect to the callback;
            // refreshFootprint reads its acc.
            tempBuff = b;
            foreach (BuffEffectData effect in b.effects) {
                if (effect.buffType == this.tempBuffType) {
                    act(effect);
                }
            }
        }
    }

    /// <summary>
    /// 此函数只能在refreshbuff内使用  如果是bool函数 true则跳出
    /// </summary>
    void foreachEffect(Func<BuffEffectData, bool> act) {
        // The callback returns true to stop the whole scan. The flag callbacks use this to stop at
        // the first matching effect.
        bool loopBreak = false;
        foreach (Buff b in buffList) {
            if (b == tempIgnoreBuff) {
                continue;
            }
            tempBuff = b;
            foreach (BuffEffectData effect in b.effects) {
                if (effect.buffType == this.tempBuffType) {
                    loopBreak = act(effect);
                    if (loopBreak) {
                        break;
                    }
                }
            }
            if (loopBreak) {
                break;
            }
        }
    }

    /// <summary>
    /// Percentage effects do not stack: only the smallest below 1 and the largest above 1 are kept,
    /// and any slowdown overrides every speedup. Example: 0.8, 0.6 and 1.5 give speedMagni 0.6.
    /// Flat values are summed into speedAdd.
    /// </summary>
    void refreshSpeedMagni() {
        this.speedAdd = 0;
        float percentAdd = 1;
        float percentReduce = 1;
        foreachEffect(delegate (BuffEffectData effect) {
            if (effect.b) {
                //百分比
                if (effect.power < percentReduce) {
                    percentReduce = effect.power;
                } else if (effect.power > percentAdd) {
                    percentAdd = effect.power;
                }
            } else {
                //值
                this.speedAdd = this.speedAdd + effect.power;
            }
        });

        if (percentReduce < 1) {
            speedMagni = percentReduce;
        } else {
            speedMagni = percentAdd;
        }

    }

    /// <summary>
    /// Increases and reductions stay separate. The largest percentage above 1 goes to hurtMagni and
    /// the smallest below 1 to hurtPercentReduce, for example 1.2, 1.5 and 0.7 give 1.5 and 0.7.
    /// Flat values are summed into hurtAdd.
    /// </summary>
    void refreshHurtMagni() {
        float _hurtPercentMagni = 1;
        float _hurtPercentReduce = 1;
        this.hurtAdd = 0;
        foreachEffect(delegate (BuffEffectData effect) {
            if (effect.b) {
                //百分比
                if (effect.power > _hurtPercentMagni) {
                    _hurtPercentMagni = effect.power;
                } else if (effect.power < _hurtPercentReduce) {
                    _hurtPercentReduce = effect.power;
                }
            } else {
                //值
                this.hurtAdd = this.hurtAdd + effect.power;
            }
        });
        hurtMagni = _hurtPercentMagni;
        hurtPercentReduce = _hurtPercentReduce;
    }

    /// <summary>
    /// Forces and ranges of all magnet effects are summed.
    /// </summary>
    void refreshBlackHoleForce() {
        this.magnetForce = 0;
        this.magnetRange = 0;
        foreachEffect(delegate (BuffEffectData effect) {
            this.magnetForce = this.magnetForce + effect.power;
            this.magnetRange = this.magnetRange + effect.range;
        });
    }

    /// <summary>
    /// Sizes multiply, for example 1.2 and 0.5 give 0.6.
    /// </summary>
    void refreshStatureChange() {
        statureSize = 1;
        foreachEffect(delegate (BuffEffectData effect) {
            statureSize = statureSize * effect.power;
        });
    }

    void refreshAttackBackBear() {
        attackBackBearMagni = 1;
        foreachEffect(delegate (BuffEffectData effect) {
            attackBackBearMagni = attackBackBearMagni * effect.power;
        });
    }

    /// <summary>
    /// Percentage effects multiply into collideWallMagni, and flat effects add into collideWallAdd.
    /// </summary>
    void refreshCollideWallDamage() {
        collideWallAdd = 0;
        collideWallMagni = 1;
        foreachEffect(delegate (BuffEffectData effect) {
            if(effect.b) {
                //百分比
                collideWallMagni = collideWallMagni * effect.power;
            } else {
                //值
                collideWallAdd = collideWallAdd + effect.power;
            }
        });
    }

    /// <summary>
    /// The last matching effect wins. Its i becomes a zero-based level floored at 0, and i0 the
    /// level limit. The level and limit are not reset, so they keep their last values when no
    /// effect remains.
    /// </summary>
    void refreshSurroundBuff() {
        surroundBuff = null;
        surroundBuffRange = 0;
        surroundBuffRate = 0;
        foreachEffect(delegate (BuffEffectData effect) {
            this.surroundBuff = effect.str;
            this.surroundBuffAcc = effect.i - 1;
            if (surroundBuffAcc < 0) {
                this.surroundBuffAcc = 0;
            }
            this.surroundBuffAccLimit = effect.i0;
            this.surroundBuffRange = effect.range;
            this.surroundBuffRate = effect.rate;
        });
    }

    /// <summary>
    /// The last matching effect sets the footprint name, and its level is the owning buff's acc.
    /// The fire and ice boot buffs together turn on hasSmokeBuff, with smokeBuffAcc the higher of
    /// their levels.
    /// </summary>
    void refreshFootprint() {
        footprintName = null;
        footprintLevel = 0;
        bool hasFireFootprint = false;
        bool hasIceFootpint = false;
        smokeBuffAcc = 0;

        foreachEffect(delegate (BuffEffectData effect) {
            footprintName = effect.str;
            footprintLevel = (byte)tempBuff.acc;
            string buffName = effect.data.buffName;
            if (buffName == "equip_fireBoot") {
                hasFireFootprint = true;
                smokeBuffAcc = (byte)Mathf.Max(smokeBuffAcc, footprintLevel);
            }
            if (buffName == "equip_iceBoot") {
                hasIceFootpint = true;
                smokeBuffAcc = (byte)Mathf.Max(smokeBuffAcc, footprintLevel);
            }
        });

        hasSmokeBuff = hasFireFootprint && hasIceFootpint;
    }

    /// <summary>
    /// These flag refreshers reset to false and set true on the first matching effect, stopping the
    /// scan there.
    /// </summary>
    void refreshFreeze() {
        isFreeze = false;
        foreachEffect(delegate (BuffEffectData effect) {
            isFreeze = true;
            return true;
        });
    }

    void refreshImprisonment() {
        isImprisonment = false;
        foreachEffect(delegate (BuffEffectData effect) {
            isImprisonment = true;
            return true;
        });
    }

    void refreshSilence() {
        isSilence = false;
        foreachEffect(delegate (BuffEffectData effect) {
            isSilence = true;
            return true;
        });
    }

    void refreshBlunt() {
        isBlunt = false;
        foreachEffect(delegate (BuffEffectData effect) {
            isBlunt = true;
            return true;
        });
    }

    void refreshStun() {
        isStun = false;
        foreachEffect(delegate (BuffEffectData effect) {
            isStun = true;
            return true;
        });
    }

    /// <summary>
    /// Writes straight to the creature instead of to a SyncVar of this module.
    /// </summary>
    void refreshTitanium() {
        crt.isTitanium = false;
        foreachEffect(delegate (BuffEffectData effect) {
            crt.isTitanium = true;
            return true;
        });
    }

    /// <summary>
    /// 无敌
    /// </summary>
    void refreshKinematic() {
        isEndure = false;
        foreachEffect(delegate (BuffEffectData effect) {
            isEndure = true;
            return true;
        });
    }

    void refreshStealth() {
        isStealth = false;
        foreachEffect(delegate (BuffEffectData effect) {
            isStealth = true;
            return true;
        });
    }

    /// <summary>
    /// Stamina cost factors multiply, starting from 1.
    /// </summary>
    void refreshScaleSpSpendMagni() {
        this.spSpendMagni = 1;
        foreachEffect(delegate (BuffEffectData effect) {
            this.spSpendMagni = this.spSpendMagni * effect.power;
        });
    }

    /// <summary>
    /// Each effect is truncated before summing, so 1.7 and 1.7 add 2, not 3.
    /// </summary>
    void refreshAddValueMax() {
        this.hpMaxAdd = 0;
        foreachEffect(delegate (BuffEffectData effect) {
            this.hpMaxAdd = this.hpMaxAdd + (int)effect.power;
        });
    }

    /// <summary>
    /// 用于buff 小精灵提示
    /// </summary>
    /// <param name="buff"></param>
    void createElfFollow(Buff buff) {
        // Buffs without a hint prefab get no follower. At most one hint exists per buff name,
        // placed in the first empty slot.
        if (buff.data.buffEffectElf == null) {
            return;
        }
        int emptySelect = -1;
        bool isExist = false;
        for (int i = 0; i < elfFollowList.Length; i++) {
            if (elfFollowList[i] != null) {

                //已存在了
                if (elfFollowList[i].buffName == buff.name) {
                    isExist = true;
                    break;
                }
            } else {
                if (emptySelect < 0) {
                    emptySelect = i;
                }
            }
        }

        if (isExist) {
            return;
        }

        if (emptySelect >= 0) {
            // buffName is stored so destroyElfFollow can later find this hint by name.
            ElfFollow newBuffHint = Instantiate(buff.data.buffEffectElf, crt.pos, Quaternion.identity) as ElfFollow;
            if (newBuffHint != null) {
                MyWorld.add(newBuffHint);
                newBuffHint.target = crt;
                newBuffHint.jumpToTarget();
                newBuffHint.buffName = buff.name;
                elfFollowList[emptySelect] = newBuffHint;

                // Foot hints are renumbered in slot order as 1, 2, 3, and so on, each time one is
                // added.
                if (newBuffHint.type == BuffEffectHint.FootHint) {
                    int footCount = 0;
                    for (int i = 0; i < elfFollowList.Length; i++) {
                        ElfFollow elf = elfFollowList[i];
                        if (elf != null && elf.type == BuffEffectHint.FootHint) {
                            elf.reset((1 + footCount * 1));
                            footCount++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys the first hint whose name matches and frees its slot. It is skipped when the buff
    /// has no hint prefab.
    /// </summary>
    void destroyElfFollow(Buff buff) {
        if (buff.data.buffEffectElf != null) {
            for (int i = 0; i < elfFollowList.Length; i++) {
                if (elfFollowList[i] == null) {
                    continue;
                }
                ElfFollow buffEffectHint = elfFollowList[i];
                if (buffEffectHint.buffName == buff.name) {
                    Destroy(buffEffectHint.gameObject);
                    elfFollowList[i] = null;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Destroys every follower hint regardless of its buff; also called when this module is
    /// destroyed.
    /// </summary>
    public void clearBuffEffectHint() {
        for (int i = 0; i < elfFollowList.Length; i++) {
            if (elfFollowList[i] != null) {
                Destroy(elfFollowList[i].gameObject);
                elfFollowList[i] = null;
            }
        }
    }

    protected override void onDestroy() {
        base.onDestroy();
        clearBuffEffectHint();
    }

    /// <summary>
    /// Links an effect type to the callback that recomputes the fields derived from it.
    /// </summary>
    class BuffChangeAct {
        public Action act;
        public BuffType type;
    }
}
