using UnityEngine;

[System.Serializable]
public class BuffEffectData
{
    /// <summary>
    /// Kept out of serialization, so this reference is not written with the effect and does not
    /// survive it.
    /// </summary>
    [System.NonSerialized]
    public BuffData data;

    public BuffType buffType;
    public string _typeStr;

    public float power;         //效果属性加成
    public float rate;          //产生效果的概率
    public string str;          //基础增加buff叠层的名字（目前作用于v锁技）， 
    public bool b;              //true-效果加法运算，false-效果乘法运算
    public int i;               //0-HP,1-MP,2-SP，为3的话是加ITEM MONEY
    public int i0;

    public int attackCondition; //气力条件 0-无条件 1-消耗气力条件 2-不消耗气力条件
    public int attackTypeCondition; //普通技能和超杀技能的条件
    public int attackTargetCondeition;  //当前条件对象 0-无所谓 1-怪物 2-玩家角色

    public string needBuff;     //依赖的Buff，即需要被锁定的buff名,两个条件，此锁定层数越高扩大倍数越大；或解除其他buff
    public float buffAccMagni;      //依赖的Buff层数对伤害的影响倍数
    public bool doRemoveBuff;//是否解除依赖buff

    public float range;

    public string hitEffectName;    //击中特效名称，包括物理攻击和技能

    public bool isShow = true;      //是否有加血玩家飘字提示

    /// <summary>
    /// Shallow copy: the clone shares the same data reference as the original.
    /// </summary>
    public BuffEffectData clone()
    {
        return this.MemberwiseClone() as BuffEffectData;
    }
}
