using UnityEngine;

// 受攻擊訊息:誰用哪個技能、從哪個方向、打多重
public class AttackInfo
{
    public SkillData skill;//可能是null(撞牆、除錯)
    public Entity owner;//攻擊者
    public Vector2 attackDir;
    /// <summary>
    /// Clients receive this replaced by the hp actually lost.
    /// </summary>
    public float damage;
    public float hurtTime;//受傷動畫時間
    public float countHurtDefend;
    public float attackBackPower;//擊退力道
    public bool isDOT;//持續傷害
    public bool isCollideWall;//被擊退撞牆
}
