/*
 * Works out the buff effects of an attack: it walks the attacker's buff list and, by each effect's
 * type, changes the outgoing damage, heals the attacker or pays it money, steals mp or sp, drops
 * items, queues new buffs, or picks a hit effect. Most checks call isAttackConditionMatch against
 * the skill used, and some also call attackTargetCondeition against the target. Buffs to add or
 * remove are gathered while the lists are walked and applied afterwards. The damage, recover,
 * add-buff, steal and drop paths return at once when isNotServer is set, so those results exist
 * only on the server.
 */
using UnityEngine;

public class BuffModule : NetModuleBase
{
    private const float DOT_TIME = 1f;   

    /// <summary>
    /// Returns null when the name has no BuffData. The stack index acc is clamped to the last entry
    /// of effects, so asking for 10 stacks on a three-entry buff stores acc 2.
    /// </summary>
    public Buff createBuff(string buffName, Entity caster = null, int acc = 0, int accLimit = 99)
    {
        Buff buff = new Buff();
        BuffData data = this.data.getBuffData(buffName);
        if (data == null)
        {
            return null;
        }
        buff.data = data;
        if (buff.data.effects == null)
        {
            UnityEngine.Debug.LogError(string.Format("{0}的effects是null", buffName));
        }
        buff.caster = caster;
        if (acc >= buff.data.effects.Length)
        {
            acc = buff.data.effects.Length - 1;
        }
        buff.acc = acc;
        buff.accLimit = accLimit;
        return buff;
    }

    /// <summary>
    /// Returns 0 on clients. On the server, attacker buffs feed a multiplier (percent), a flat
    /// bonus (add), a stack bonus (buffAcc) and one reduction factor (dePrercent). Example: damage
    /// 100, multipliers of power 1.2 and 1.5 give percent 1.7, a flat 10, a stack bonus of 15 and a
    /// reducer of 0.8 give (170 + 10 + 15) * 0.8 = 156.
    /// </summary>
    public float getDamageMagni(Creature crt, Creature attacker, float damage, SkillData skill)
    {
        if (isNotServer)
        {
            return 0.0f;
        }

        float add = 0.0f;
        float percent = 1.0f;
        float dePrercent = 1.0f;
        float buffAcc = 0.0f;
        // Holds a single name, so when several effects ask for a removal only the last one takes
        // effect.
        string removeBuffName = null;
        System.Collections.Generic.List<AddBuffNameSub> addBuffNameList = new System.Collections.Generic.List<AddBuffNameSub>();

        foreach (Buff buff in attacker.buffSub.buffList) 
        {
            foreach (var effect in buff.effects)
            {
                if (effect.buffType == BuffType.AttackMagni)//伤加成,主动技能效果有效附加条件也有效
                {
                    getAttackMagni(crt, effect, skill, ref add, ref percent, ref buffAcc, ref removeBuffName, addBuffNameList, ref dePrercent);
                }
                else if (effect.buffType == BuffType.AttackRecover)//治疗效果,主动技能效果有效附加条件也有效
                {
                    processAttackReceover(crt, effect, skill, attacker, ref removeBuffName);
                }
            }
        }

        // Removal and the adds below wait until both loops are done, so the buff lists are not
        // changed while they are being walked.
        if (!string.IsNullOrEmpty(removeBuffName)) 
        {
            crt.removeBuff(removeBuffName);
        }

        foreach (var item in addBuffNameList) 
        {

            // The queued acc is clamped inside createBuff, and the new buff has no caster.
            Buff newbuff = myGame.buffModule.createBuff(item.addBuffName, null, item.addBuffAcc);
            crt.addBuff(newbuff);
        }

        return (damage * percent + add + buffAcc) * dePrercent;
    }

    /// <summary>
    /// Effects whose needBuff is set but absent from the target are skipped entirely: no stack
    /// bonus, no queued buff, no removal and no power.
    /// </summary>
    void getAttackMagni(Creature crt, BuffEffectData effect, SkillData skill, ref float add, ref float percent, ref float buffAcc,
        ref string removeBuffName, System.Collections.Generic.List<AddBuffNameSub> addBuffNameList, ref float dePrercent)
    {
        if (isNotServer)
        {
            return;
        }

        if (isAttackConditionMatch(effect, skill))
        {
            if (!string.IsNullOrEmpty(effect.needBuff)) 
            {
                Buff findBuff = null;
                foreach (Buff b in crt.buffSub.buffList) 
                {
                    if (b.name == effect.needBuff) 
                    {
                        findBuff = b;
                        break;
                    }
                }

                if (findBuff == null)
                    return;

                // acc is zero-based, so a target holding one stack (acc 0) adds 1 * buffAccMagni,
                // and acc 2 adds 3 * buffAccMagni.
                buffAcc += (findBuff.acc + 1) * effect.buffAccMagni;

            }

            if (!string.IsNullOrEmpty(effect.str)) 
            {
                //effect.str-基础增加叠层数的名子
                //effect.i-基础增加叠层数
                AddBuffNameSub info = new AddBuffNameSub();
                info.addBuffName = effect.str;
                info.addBuffAcc = effect.i;
                addBuffNameList.Add(info);
            }

            if (effect.doRemoveBuff) 
            {
                // With an empty needBuff this stores an empty name, which getDamageMagni then
                // ignores.
                removeBuffName = effect.needBuff;
            }

            // With b set, power is a factor. Values above 1 add their excess to percent, so 1.2
            // and 1.5 sum to 1.7. Values below 1 keep only the smallest as dePrercent, so 0.9 and
            // 0.7 leave 0.7. A power of exactly 1 changes nothing. With b clear, power is a flat
            // addition.
            if (effect.b)
            {
                if (effect.power > 1.0f)
                {
                    percent += (effect.power - 1.0f);
                }
                else if (effect.power < dePrercent)
                {
                    dePrercent = effect.power;
                }
            }
            else
            {
                add += effect.power;
            }
        }
    }

    /// <summary>
    /// Sums the target's stack bonus and the effect's power into hp, then pays it to the attacker.
    /// If the conditions fail, hp stays 0 and nothing happens.
    /// </summary>
    void processAttackReceover(Creature crt, BuffEffectData effect, SkillData skill, Creature attacker, ref string removeBuffName)
    {
        if (isNotServer)
        {
            return;
        }

        bool displayMsg = true;
        float hp = 0.0f;
        if (isAttackConditionMatch(effect, skill) && attackTargetCondeition(crt, effect))
        {
            if (!string.IsNullOrEmpty(effect.needBuff))
            {
                Buff findBuff = null;
                foreach (Buff b in crt.buffSub.buffList)
                {
                    if (b.name == effect.needBuff)
                    {
                        findBuff = b;
                        break;
                    }
                }

                if (findBuff == null)
                    return;

                hp += (findBuff.acc + 1) * effect.buffAccMagni;

            }

            if (effect.doRemoveBuff)
            {
                removeBuffName = effect.needBuff;
            }

            hp += effect.power;
            displayMsg = effect.isShow;


        }

        // effect.i picks the resource passed to cure as a byte. The value 3 means money instead,
        // and that path pays power truncated to an int, with no stack bonus, and only when the
        // attacker is a Player.
        if (hp != 0)
        {
            if (effect.i != 3)
            {
                attacker.cure((byte)effect.i, hp, displayMsg);
            }
            else
            {
                Player p = attacker as Player;
                if (p)
                {
                    int effValue = (int)effect.power;
                    p.getItemMoney(effValue);
                }
            }
        }
    }

    /// <summary>
    /// AddBuff effects queue a buff for the target, and AddBuffByAttack effects queue one for the
    /// attacker. Each one rolls its own chance.
    /// </summary>
    public void getAddBuffByEnemy(Creature crt, Creature attacker, SkillData skill)
    {
        if (isNotServer)
        {
            return;
        }

        System.Collections.Generic.List<AddBuffNameSub> addBuffNameList = new System.Collections.Generic.List<AddBuffNameSub>();

        foreach (Buff buff in attacker.buffSub.buffList)
        {
            {
                foreach (var effect in buff.effects)
                {
                    if (effect.buffType == BuffType.AddBuff || effect.buffType == BuffType.AddBuffByAttack)//被攻击时
                    {
                        if(isAttackConditionMatch(effect, skill) && attackTargetCondeition(crt, effect))
						{
							if(!string.IsNullOrEmpty(effect.str))
							{
								AddBuffNameSub info = new AddBuffNameSub();
								info.addBuffName = effect.str;
								info.addBuffAcc = effect.i;
								info.addBuffChances = effect.rate;
								if(effect.buffType == BuffType.AddBuffByAttack)
								{
									info.isSelf = true;
								}
								
								addBuffNameList.Add(info);
							}
						}
                    }
                }
            }
        }

        foreach (var item in addBuffNameList)
        {
            Buff newbuff = myGame.buffModule.createBuff(item.addBuffName, null, item.addBuffAcc);

            // A rate of 0 means the buff is always applied. Otherwise it is applied when the rate
            // beats a roll in 0..1, so a rate of 0.3 succeeds on a roll of 0.25 and fails on 0.5.
            // The buff is created before the roll either way.
            float percent = MyUtility.random(0.0f, 1.0f);

            if (item.addBuffChances == 0 || item.addBuffChances > percent)
            {
                if (item.isSelf)
                {
                    attacker.addBuff(newbuff);
                }
                else
                {
                    crt.addBuff(newbuff);
                }
            }
        }
    }

    /// <summary>
    /// Drains power from the target's resource chosen by effect.i, then gives the attacker the
    /// amount actually lost, measured as mp or sp before and after. The rate test follows the same
    /// rule as in getAddBuffByEnemy.
    /// </summary>
    public void getStealValue(Creature crt, Creature attacker, SkillData skill)
    {
        if (isNotServer)
        {
            return;
        }

        foreach (Buff buff in attacker.buffSub.buffList)
        {
            {
                foreach (var effect in buff.effects)
                {
                    if (effect.buffType == BuffType.StealValue)//被攻击时
                    {
                        if (isAttackConditionMatch(effect , skill) && attackTargetCondeition(crt  , effect))
                        {
                            float percent = MyUtility.random(0.0f, 1.0f);

                            if (effect.rate > percent || effect.rate == 0)
                            {

                                float last1 = 0.0f;
                                if (effect.i == 1)
                                {
                                    last1 = crt.mp;
                                }
                                else if (effect.i == 2)
                                {
                                    last1 = crt.sp;
                                }

                                {
                                    Player player = crt as Player;
                                    if (player)
                                    {
                                        player.cure((byte)effect.i, -effect.power, true);
                                    }
                                    else
                                    {
                                        crt.cure((byte)effect.i, -effect.power, true);
                                    }
                                }
                                
                                float last2 = 0.0f;
                                if (effect.i == 1)
                                {
                                    last2 = crt.mp;
                                }
                                else if (effect.i == 2)
                                {
                                    last2 = crt.sp;
                                }

                                // For effect.i values other than 1 and 2, both readings stay 0, so
                                // the attacker gets nothing. The cap keeps the gain at or below
                                // power. For example, if the target's mp falls from 3 to 0 under a
                                // power of 10, the attacker gains 3.
                                float val = last1 - last2;
                                if (val > effect.power)
                                {
                                    val = effect.power;
                                }

                                {
                                    Player player = attacker as Player;
                                    if (player)
                                    {
                                        player.cure((byte)effect.i, val, true);
                                    }
                                    else
                                    {
                                        attacker.cure((byte)effect.i, val, true);
                                    }
                                }
                            }
                        }
                        
                        
                    }

                    

                    
                }
            }
        }
    }

    public void getDropItemByEnemy(Creature crt, Creature attacker, SkillData skill)
    {
        if (isNotServer)
        {
            return;
        }

        foreach (Buff buff in attacker.buffSub.buffList)
        {
            {
                foreach (var effect in buff.effects)
                {
                    if (effect.buffType == BuffType.AttackDrop)//被攻击时
                    {
                        if (isAttackConditionMatch(effect, skill))
                        {
                            float percent = MyUtility.random(0.0f, 1.0f);

                            // There is no zero-rate shortcut here, so a drop needs the rate to
                            // beat the roll strictly, and a rate of 0 never drops. The item named
                            // by effect.str drops at the target's position.
                            if (effect.rate > percent)
                            {
                                ItemInfo info = myGame.itemModule.create(effect.str , 0);
                                crt.dropItem(info , 1.0f,1.0f,1.0f);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Has no server check. Each GetItem buff on the player either restores the resource chosen by
    /// effect.i by power or, for 3, pays power rounded down as money.
    /// </summary>
    public void getItemTriggerBuff(Player p)
    {
 		foreach(var buff in p.buffSub.buffList)
        {
            foreach (var effect in buff.effects)
            {
                if (effect.buffType == BuffType.GetItem)
                {
					if(effect.i != 3){
                   		p.cure((byte)effect.i, effect.power, true);
					}
                   	else{
                    	int effValue = Mathf.FloorToInt(effect.power);
                    	p.getItemMoney(effValue);
                	}
                 }
            }
        }
    }


    /// <summary>
    /// A pending buff grant, collected while buff lists are walked and applied afterwards.
    /// addBuffChances of 0 means the grant is unconditional, and isSelf sends it to the attacker
    /// instead of the target.
    /// </summary>
    private class AddBuffNameSub {
        public string addBuffName;
        public int addBuffAcc;
        public float addBuffChances;
        public bool isSelf;
    }

    /// <summary>
    /// Returns the hitEffectName of the first damage or recover effect, in the attacker's buff
    /// order, whose conditions match and whose needBuff is on the target. Returns null if none
    /// qualifies, and an empty name makes the search go on.
    /// </summary>
    public string getHitEffect(Creature crt, Creature attacker, SkillData skill) 
    {
        string ret = null;

        foreach (Buff buff in attacker.buffSub.buffList) 
        {
            foreach (var effect in buff.effects)
            {
                if (effect.buffType == BuffType.AttackMagni || effect.buffType == BuffType.AttackRecover)//主动效果
                {
                    ret = checkHitEffect(crt, effect, skill);
                    if (!string.IsNullOrEmpty(ret))
                        return ret;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Effects without a needBuff never supply a hit effect, even when their attack conditions
    /// match.
    /// </summary>
    string checkHitEffect(Creature crt, BuffEffectData effect, SkillData skill) 
    {
        if (isAttackConditionMatch(effect, skill)) {
            if (!string.IsNullOrEmpty(effect.needBuff))
            {
                foreach (Buff b in crt.buffSub.buffList)
                {
                    if (b.name == effect.needBuff)
                    {
                        return effect.hitEffectName;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Two gates must both pass. attackCondition 0 matches any skill, 1 a Normal skill, and 2 a
    /// Shoot skill or one flagged isAttackShoot. attackTypeCondition 0 matches any type, 1
    /// BaseSkill, 2 Skill and 3 SpSkill. Any other value fails.
    /// </summary>
    bool isAttackConditionMatch(BuffEffectData effect, SkillData skill) 
    {
        if (skill == null) 
        {
            // With no skill, only effects that set neither gate can match.
            return effect.attackCondition == 0 && effect.attackTypeCondition == 0;
        }

        bool match1 = false;//效果主条件(公有) 
        if (effect.attackCondition == 0) 
        {
            match1 = true;
        }

        if (effect.attackCondition == 1 && skill.type == SkillType.Normal)//主动技能有除伤害外还需判断此条件
        {
            match1 = true;
        }

        if (effect.attackCondition == 2)
        {
            if (skill.type == SkillType.Shoot || skill.isAttackShoot)
            {
                match1 = true;
            }
        }

        if (match1) {           
            if (effect.attackTypeCondition == 0)//不判断
            {
                return true;
            }
            else if (effect.attackTypeCondition == 1 && skill.attackType == SkillAttackType.BaseSkill)
            {
                return true;
            }
            else if (effect.attackTypeCondition == 2 && skill.attackType == SkillAttackType.Skill)
            {
                return true;
            }
            else if (effect.attackTypeCondition == 3 && skill.attackType == SkillAttackType.SpSkill)
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// 0 matches any entity, 1 only a Creature that is not a Player, and 2 only a Player. Any other
    /// value fails.
    /// </summary>
    bool attackTargetCondeition(Entity ent, BuffEffectData effect) 
    {
        if (effect.attackTargetCondeition == 0)//不判断 
        {
            return true;
        }
        else if (effect.attackTargetCondeition == 1 && ent is Creature && !(ent is Player))
        {
            return true;
        }
        else if (effect.attackTargetCondeition == 2 && ent is Player)
        {
            return true;
        }

        return false;
    }
}
