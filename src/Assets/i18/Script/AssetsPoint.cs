/*
 * Gives a Building hit points, damage, healing, death, revival, item drops and a record of which
 * kinds of entities are inside it. The server-side methods cure, hurt, dead and revival work out
 * the new state, then call a ClientRpc that applies the final values and runs the callbacks on
 * clients. Rpc_hurt calls dead where isServer holds and hp has reached 0, and onDead may schedule
 * revival. On each update, the server destroys the object if it stands on a forbidden tile during
 * round state 0 or 1. It also ages per-kind timers that onEnterEntity and onExitEntity keep and
 * that isTimeToApplyBuff reads and clears.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
/*
 * Rpc系列的都是client receive, server send
 */
public class AssetsPoint:Building{
    [ShowInInspector("不能被攻擊")]
    public bool isTitanium;
    /// <summary>
    /// Base maximum hp; the hpMax setter writes only this field, and addHpMax is added on top when
    /// hpMax is read.
    /// </summary>
    public int _hpMax;
    public int addHpMax;
    #region 對抗相關
    [ShowInInspector("是否顯示血量", "isTitanium", true, false)]
    public bool showSelfHpBar = true;
    /// <summary>
    /// 是否造成震動
    /// </summary>
    [ShowInInspector("是否造成震動", "isTitanium", true, false)]
    public bool isTriggerShake;
    /// <summary>
    /// 免疫哪些攻擊型態
    /// </summary>
    [ShowInInspector("免疫的攻擊型態")]
    public SkillType[] immuneTypes;
    [ShowInInspector("固定傷害")]
    /// <summary>
    /// 固定傷害
    /// </summary>
    public float fixedDamage;
    #endregion
    #region 道具相關
    [ShowInInspector("死亡時掉落的道具")]
    /// <summary>
    /// 道具列表
    /// </summary>
    public ItemEntry[] deadDropItemList;
    #endregion
    #region 存活相關
    [ShowInInspector("可穿透")]
    public bool isPenetrate;
    [ShowInInspector("死掉的時候自動消失")]
    /// <summary>
    /// 死掉的時候自動destroy
    /// </summary>
    public bool destroyWhenDead;
    [ShowInInspector("死掉後消失延遲時間")]
    /// <summary>
    /// 死掉到destroy之間的延遲
    /// </summary>
    public float destroyDelayTime;
    [ShowInInspector("死亡重生時間","destroyWhenDead",true,false)]
    /// <summary>
    /// 死掉到複活之間的延遲
    /// </summary>
    public float revivalTime;
    public string extraHurtSound;
    public bool deadByLava;
    public bool dontDeadByWall;
    #endregion

    [ShowInInspector("說明框文字")]
    public string bobTipString;
    [ShowInInspector("說明框位置微調")]
    public float bobTipAdjustHeight;
    [ShowInInspector("說明框是否為多數")]
    public bool bobTipIsNotOnly;
    public int deadAddScore;
    public int collideAddScore;
    public AssetsPoint whoBuildMe = null;

    /// <summary>
    /// Set only by updateOutOfFloor and never reset in this class, so once true, every later update
    /// in round state 0 or 1 calls destroy(true) again.
    /// </summary>
    protected bool isDeadByWallorLava = false;
    private float _hp;
    /// <summary>
    /// 死亡狀態
    /// </summary>
    public bool isDead;
    /// <summary>
    /// 上一次是被誰攻擊的
    /// </summary>
    public Entity lastAttacker;

    protected Collider2D mainCollider;

    public bool isInRevive;
    protected Vector2 revivalPos;
    
    /// <summary>
    /// Arguments are the attack info with damage replaced by the hp actually lost, the hp before
    /// and the hp after; it runs on clients through onHurt.
    /// </summary>
    public System.Action<AttackInfo,float,float> onHurtAct;
    /// <summary>
    /// Arguments are the cure type, the value before and the value after; it runs only when cure
    /// was called with isShow true.
    /// </summary>
    public System.Action<byte, float, float> onCureAct;
    public System.Action onDeadAct;
    public System.Action onRevivalAct;

    /// <summary>
    /// One entry for each onEnterEntity call, so an entity that enters twice is listed twice; each
    /// onExitEntity call takes out one occurrence.
    /// </summary>
    private List<Entity> enteredEntity = new List<Entity>();

    
    /// <summary>
    /// The setter clamps to 0..hpMax: with hpMax 100, setting 130 stores 100 and setting -5 stores
    /// 0.
    /// </summary>
    public float hp {
        get {
            return _hp;
        }
        set {
            if (value > hpMax) {
                _hp = hpMax;
            }
            else if (value < 0) {
                _hp = 0;
            } else {
                _hp = value;
            }
        }
    }

    /// <summary>
    /// Example: _hpMax 80 and addHpMax 20 give 100. Changing addHpMax does not rescale hp; it is
    /// only clamped again on the next write.
    /// </summary>
    public int hpMax {
        get {
            return this._hpMax+addHpMax;
        }
        set {
            this._hpMax = value;
        }
    }


    #region start update
    protected override void start() {
        base.start();
        this.mainCollider = GetComponent<Collider2D>();
        // Runs after base.start so that hp begins full at _hpMax + addHpMax.
        this.hp = this.hpMax;

        if(!string.IsNullOrEmpty(this.bobTipString)) {
            this.ui.getUI<TutorBobTipUI>().createBobTip(new Vector2(0, bobTipAdjustHeight), this, this.bobTipString,true,true);
        }
    }

    protected override void update() {
        base.update();
        this.updateOutOfFloor();
        this.updateEnteredEntityTimer();
    }

    private void updateOutOfFloor() {
        // The check runs only on the server; entities with deadByLava die on lava or wall tiles,
        // and the rest die only on walls, unless isImportant or dontDeadByWall is set.
        if (this.isServer) {
            // 進場時直接判定越界
            if (myGame.ruleModule.roundState == 0 ||
                myGame.ruleModule.roundState == 1) {
                if (this.deadByLava) {
                    ushort tileType = myGame.mapModule.getTile(this.pos);
                    if (Map.isLava(tileType) || Map.isWall(tileType)) {
                        this.isDeadByWallorLava = true;
                    }
                }else if(!this.isImportant && !this.dontDeadByWall){
                    ushort tileType = myGame.mapModule.getTile(this.pos);
                    if (Map.isWall(tileType)) {
                        this.isDeadByWallorLava = true;
                    }
                }
                if (this.isDeadByWallorLava) {
                    this.destroy(true);
                }
            }
        }
    }
    #endregion

    #region cure
    /// <summary>
    /// 治療 (如果不想要治療的紅字顯示，可以直接用 processCure)
    /// </summary>
    /// <param name="type">類型</param>
    /// <param name="value">治療量</param>
    /// <param name="isShow">是否顯示治療量文字</param>
    public void cure(byte type,float value,bool isShow=true) {
        // Only the server changes the value, and only while roundState is 0; the before and after
        // values are sent to clients so that they set the same result rather than computing it
        // again.
        if (this.isNotServer) {
            return;
        }
        if (myGame.ruleModule.roundState != 0) {
            return;
        }
        // If processCure ignores the type, both stay 0 and clients receive 0 and 0.
        float prevValue = 0;
        float currValue = 0;
        this.processCure(type, value, ref prevValue, ref currValue);
        this.Rpc_cure(type, prevValue, currValue, isShow);
    }

    /// <summary>
    /// 治療處理(設定新的數值)
    /// </summary>
    /// <param name="type">類型</param>
    /// <param name="value">治療量</param>
    /// <param name="prevValue">紀錄目前數值(傳回Client用)</param>
    /// <param name="currValue">紀錄治療後的數值(傳回Client用)</param>
    protected virtual void processCure(byte type,float value, ref float prevValue, ref float currValue) {
        if (type == 0) { //如果是對hp做治療
            prevValue = hp;
            // The cure amount is truncated before it is added, and the setter clamps the sum: at
            // hp 95 of 100, a cure of 10.7 adds 10 and gives 100.
            hp = hp + (int)value;
            currValue = hp;
        }
    }
    /// <summary>
    /// 治療的時候傳回Client（數值處理、動畫演出得在這邊作，訊息框也得在這個階段create出來）
    /// </summary>
    /// <param name="type">治療類型</param>
    /// <param name="currValue">目前數值</param>
    /// <param name="prevValue">治療前的數值</param>
    [ClientRpc]
    private void Rpc_cure(byte type,float prevValue,float currValue, bool isShow) {
        // Overwrites the local hp with the server's result before the callback reads it.
        this._processCure(type, prevValue, currValue);
        if (onCureAct!=null&&isShow) {
            onCureAct(type,prevValue, currValue);
        }
    }
    /// <summary>
    /// Client-side partner of processCure; an override that handles another type in processCure
    /// needs the matching case here.
    /// </summary>
    protected virtual void _processCure(byte type, float prevValue, float currValue) {
        if (type == 0) {
            this.hp = currValue;
        }
    }
    #endregion

    #region hurt
    /// <summary>
    /// 被攻擊
    /// </summary>
    /// <param name="attackInfo">受攻擊訊息</param>
    public virtual void hurt(AttackInfo attackInfo) {
        // The gates run in order: server only, not already dead, not isTitanium, damage not
        // stopped by the rule module, skill type not in immuneTypes, and beforeHurt returning
        // true.
        if (this.isNotServer) {
            return;
        }
        if (this.isDead) {
            return;
        }
        if (this.isTitanium) {
            return;
        }
        if (myGame.ruleModule.stopDamage == true) {
            return;
        }
        foreach(SkillType type in this.immuneTypes) {
            if (attackInfo.skill != null && type == attackInfo.skill.type) {
                return;
            }
        }
        if (!this.beforeHurt(attackInfo)) {
            return;
        }

        //只有生物物件受到攻擊才會出現撞擊效果
        if (attackInfo.owner is Creature && attackInfo.skill != null) {
            string hitEffect = this.getHitEffect(attackInfo);
            if (!string.IsNullOrEmpty(hitEffect)) {
                EntityData data = this.data.getEntityData(hitEffect);
                this.Rpc_onHitEffect(data.index);
            }
        }
        // hp is captured around processHurt so that clients receive the exact change, including
        // any clamping.
        float beforeHp = this.hp; ;
        this.processHurt(attackInfo);
        float afterHp = this.hp;

        this.Rpc_hurt(attackInfo, beforeHp, afterHp);
    }

    /// <summary>
    /// 被攻擊前的切換
    /// </summary>
    /// <param name="attackInfo">受攻擊訊息</param>
    /// <returns>回傳True才會繼續受攻擊Hp扣血的動作</returns>
    protected virtual bool beforeHurt(AttackInfo attackInfo) {
        // The attacker's beforeHit runs with this as the target before any damage; an override can
        // return false to cancel the hit.
        if (attackInfo.owner is AssetsPoint) {
            AssetsPoint ap = attackInfo.owner as AssetsPoint;
            ap.beforeHit(attackInfo, this);
        }
        return true;
    }
    protected virtual void beforeHit(AttackInfo attackInfo, AssetsPoint ap) { }
    /// <summary>
    /// 目標被打特效
    /// </summary>
    /// <param name="attackInfo">受攻擊資訊</param>
    /// <returns>如果是爆炸類型或是Dash衝撞的意外類型必須有對應的skill</returns>
    protected virtual string getHitEffect(AttackInfo attackInfo) {
        // hurt calls this only when attackInfo.skill is not null.
        SkillData skill = attackInfo.skill;                                     // 受到的攻擊之技能
        if (skill.type == SkillType.Sword ||                                    // 揮砍
            skill.type == SkillType.Dash) {                                  // 撞擊
            return skill.hitEffectName;
        }
        return null;
    }

    [ClientRpc]
    private void Rpc_onHitEffect(ushort entIndex) {
        EntityData data = this.data.getEntityData(entIndex);
        GameObject obj = Instantiate(data.prefab);
        MyWorld.add(obj);
        // Places the effect half a unit above the entity's position.
        obj.transform.position = new Vector3(this.pos.x, this.pos.y + 0.5f, 0);
    }

    /// <summary>
    /// 生物本身受到攻擊的扣除血量處理(數值計算)
    /// </summary>
    /// <param name="attackInfo">受攻擊訊息</param>
    protected virtual void processHurt(AttackInfo attackInfo) {
        float val = attackInfo.damage;
        // A positive fixedDamage caps each hit: with fixedDamage 1, damage 30 removes 1 and damage
        // 0.5 removes 0.5.
        if (this.fixedDamage > 0) {
            this.hp -= Mathf.Min(this.fixedDamage, val);
        } else {
            this.hp -= val;
        }
    }

    /// <summary>
    /// 被攻擊後的切換
    /// </summary>
    /// <param name="attackInfo">受攻擊訊息</param>
    [ClientRpc]
    private void Rpc_hurt(AttackInfo attackInfo,float beforeHp,float afterHp) {
        // Counts only the hp that was really lost: at hp 10, a 30-damage hit clamps to 0, so
        // damage is reported as 10.
        float deduceHp = beforeHp - afterHp;                     // 被攻擊前的血量 - 被降低後的血量
        attackInfo.damage = deduceHp;                            // (目的具有實質剩餘血量變化)回傳是實際被扣除的血量，並非原本算出來後預定要降血量
        // The stored hp is truncated to a whole number, so an afterHp of 7.5 is stored as 7.
        this.hp = (int)afterHp;

        if (attackInfo.owner != null) {                          //最後攻擊自己的物件
            this.lastAttacker = attackInfo.owner;                

            if (attackInfo.owner is AssetsPoint) {
                AssetsPoint ap = attackInfo.owner as AssetsPoint;
                ap.onHit(attackInfo, this);
            }
        }
        this.onHurt(attackInfo, beforeHp,afterHp);
        // Death is decided only where isServer holds, after the new hp and the callbacks have been
        // applied.
        if (this.isServer) {
            if (this.hp <= 0) {
                this.dead();
            }
        }
        if (!string.IsNullOrEmpty(this.extraHurtSound)) {
            this.playSound(this.extraHurtSound, 1, 1);
        }
    }
    //被攻擊後的切換
    protected virtual void onHurt(AttackInfo attackInfo,float beforeHp,float afterHp) {
        if(onHurtAct!=null) {                                   //傳遞資料給外部
            onHurtAct(attackInfo, beforeHp, afterHp);
        }
    }

    protected virtual void onHit(AttackInfo attackInfo, AssetsPoint victim) {
        
    }
    #endregion

    #region dead
    public void dead() {                                                 // Server送過來的訊號
        // The guard makes repeated calls harmless; dead is public and can also be called without
        // hp reaching 0.
        if (this.isDead) {                                                // 如果死亡過 就不用再執行死亡的動作
            return;
        }
        this.isDead = true;                                                // 還沒死的話，則沒死亡狀態要改為true
 
        this.Rpc_dead();
    }
    /////////////////////////////////////////////////////////////////
    //   死亡過後的處理切換

    [ClientRpc]
    private void Rpc_dead() {                                           // Server發來的rpc訊號
        // Set here too, because clients do not run dead themselves.
        this.isDead = true;
        this.onDead();
    }

    /// <summary>
    /// 被攻擊後HP值小於0時新的約定型態
    /// </summary>
    
    protected virtual void onDead() {
        // Runs on clients in this order: callback, tip bubble, collider off, drops, selection
        // cleared, destroy or revival scheduled, attacker's onKill, then score.
        if (this.onDeadAct != null) {
            this.onDeadAct();
        }
        if (this.myApp.gameMode == GameMode.tutor) {                    //如果遊戲模式是教學模式
            if (!string.IsNullOrEmpty(this.bobTipString)) {
                this.ui.getUI<TutorBobTipUI>().addStringList(this.bobTipString);
            }
        } else {
            this.ui.getUI<TutorBobTipUI>().destoryBobTip(this);
        }

        this.disableCollide();                                          //死亡後關掉碰撞趴
        this.deadDropItems();                                           //死亡掉落物品
        myGame.selectModule.onEntityDead(this);                         //死亡即取消標定

        // destroyWhenDead takes priority; revival is scheduled only for objects that are kept, on
        // the server, after destroyDelayTime plus revivalTime (1 and 5 give 6).
        if (this.destroyWhenDead) {                                    //是否設定死亡會消失
            if (this.destroyDelayTime > 0) {                           //如果有設定死亡消失延遲
                invoke(delayDestroy, this.destroyDelayTime);           
            } else {
                this.destroy();
            }
        } else if (this.revivalTime > 0 && this.isServer) {
            this.invoke(this.revival, this.destroyDelayTime + this.revivalTime);
        }
        if (this.lastAttacker is AssetsPoint) {
            AssetsPoint ap = this.lastAttacker as AssetsPoint;
            ap.onKill(this);
        }
        // Score goes only to a Player as last attacker; any other attacker gets nothing.
        if (this.deadAddScore > 0) {
            Player player = this.lastAttacker as Player;
            if (player) {
                player.addBossScore(Mathf.FloorToInt(this.deadAddScore));
            }
        }
    }

    /// <summary>
    /// 殺了誰
    /// </summary>
    /// <param name="ap">被殺的資訊</param>
    protected virtual void onKill(AssetsPoint ap) {

    }

    private void delayDestroy(){
        this.destroy();
    }
    /// <summary>
    /// 死後取消掉碰撞
    /// </summary>
    private void disableCollide() {
        if (this.mainCollider) {
            this.mainCollider.enabled = false;
        }
    }

    #endregion

    #region revival

    public void revival() {                         // Server
        // Does nothing while alive; Rpc_revival restores full hp and turns the collider back on.
        if (this.isDead) {
            Rpc_revival();
        }
    }

    [ClientRpc]
    private void Rpc_revival() {                    // Client
        this.isDead = false;
        // Refills to the current hpMax, including addHpMax.
        this.hp = this.hpMax;
        #region _類比之前死亡復活時執行的所有程式碼
        if (this.mainCollider) {
            this.mainCollider.enabled = true;
        }
        
        this.onRevival();
        if (this.onRevivalAct != null) {
            this.onRevivalAct();
        }
        #endregion
    }
    protected virtual void onRevival() {

    }
    #endregion

    #region item
    protected void deadDropItems() {
        // The isMine check keeps every client that runs onDead from spawning its own copy of the
        // drops.
        if (this.isMine) {
            this.dropItems(this.deadDropItemList);
        }
    }
    protected void dropItems(ItemEntry[] entryArr) {
        if (entryArr == null) {
            return;
        }
        foreach (ItemEntry entry in entryArr) {
            if(beDropped(entry)) {
                ItemInfo item = myGame.itemModule.create(entry.kindID, entry.value);
                dropItem(item, 1, 1, 1);
            }
        }
    }
    protected bool beDropped(ItemEntry entry) {
        // An entry with an empty kindID never drops; otherwise it drops when probability is above
        // the random roll, so 0.25 drops when the roll is below 0.25.
        if (string.IsNullOrEmpty(entry.kindID)) {
            return false;
        }
        float rand = MyUtility.random(0f, 1f);
        if (entry.probability > rand) {
            return true;
        }
        return false;
    }
    public void dropItem(ItemInfo item, float dis = 1, float boundsPower = 1, float scatterSpeed = 1) {
        myGame.itemModule.drop(this.pos, item, dis, boundsPower,scatterSpeed);
    }
    public bool putIn(ItemInfo item) {
        // The base onPutIn hands back the full amount, so the base class accepts nothing:
        // putIn(item) is false and putIn(item, 3) returns 3.
        return this.onPutIn(item, 1) == 0;
    }
    public int putIn(ItemInfo item, int amount) {
        return this.onPutIn(item, amount);
    }
    /// <summary>
    /// 放入卡片
    /// </summary>
    /// <param name="item"></param>
    /// <param name="amount"></param>
    /// <returns>保留一個byte回去</returns>
    protected virtual int onPutIn(ItemInfo item, int amount) {
        return amount;
    }
    #endregion

    #region _communication
    /// <summary>
    /// 有實體進入(這邊記錄【曾經】進出的實體種類)
    /// </summary>
    /// <param name="ent"></param>
    public bool onEnterEntity(Entity ent, float rate = 0) {

        // The result is true only when no entity of the same kindID is already recorded. In that
        // case a timer starts at time = rate, so a positive rate fires on the first update.
        // Clients always get false.
        bool first = false;
        if (this.isServer) {
            first = true;
            foreach (Entity o in enteredEntity) {
                if (o.kindID == ent.kindID) {
                    first = false;
                    break;
                }
            }
            // Added even when the kind is already present, so that exits can be counted one by
            // one.
            this.enteredEntity.Add(ent);
            if (first) {
                //記錄目前進場種類之計時
                EnteredEntityTimer timer = new EnteredEntityTimer();
                timer.kindID = ent.kindID;
                timer.rate = rate;
                timer.time = rate;
                this.enteredEntityTimer.Add(timer);
            }
        }

        return first;
    }

    /// <summary>
    /// 有實體離開(這邊記錄目前真的在範圍內的種類)
    /// </summary>
    /// <param name="ent"></param>
    public bool onExitEntity(Entity ent) {
        // Takes out one occurrence and returns true when none of that kind remains, which also
        // drops every timer for the kind. Clients always get false.
        bool last = false;
        if (this.isServer) {
            last = true;
            this.enteredEntity.Remove(ent);
            foreach (Entity o in enteredEntity) {
                if (o.kindID == ent.kindID) {
                    last = false;
                    break;
                }
            }
            if (last) {
                //移除這個生物種類在Timer上的記錄
                for (int i = this.enteredEntityTimer.Count - 1; i >= 0; i--) {
                    if (this.enteredEntityTimer[i].kindID == ent.kindID) {
                        this.enteredEntityTimer.RemoveAt(i);
                    }
                }
            }
        }
        return last;
    }

    /// <summary>
    /// Per-kind timer; processed is raised each time rate seconds have built up and is cleared by
    /// isTimeToApplyBuff.
    /// </summary>
    class EnteredEntityTimer {
        public string kindID;
        public float time;
        public float rate;
        public bool processed;
    }
    private List<EnteredEntityTimer> enteredEntityTimer = new List<EnteredEntityTimer>();
    private void updateEnteredEntityTimer() {

        if (this.isServer) {
            foreach (EnteredEntityTimer timer in this.enteredEntityTimer) {
                timer.time += Time.deltaTime;
                // A timer with rate 0 never fires. Subtracting rate keeps the remainder: with rate
                // 2, time 2.1 becomes 0.1.
                if (timer.rate > 0 && timer.time >= timer.rate) {
                    timer.time -= timer.rate;
                    timer.processed = true;
                }
            }
        }
        
    }
    /// <summary>
    /// 可以序號使用某種可以判斷進場效果
    /// </summary>
    /// <param name="kindID"></param>
    /// <returns></returns>
    public bool isTimeToApplyBuff(string kindID) {
        // Reading the flag clears it, so several periods that pass between two checks still give
        // one true. Only the first timer with the kindID is checked.
        foreach (EnteredEntityTimer timer in this.enteredEntityTimer) {
            if (timer.kindID == kindID) {
                bool result = timer.processed;
                timer.processed = false;
                return result;
            }
            
        }
        return false;
    }
    #endregion
}
