/*
 * Skill-spawned entity with an optional countdown. start records the inspector lifeTime as the
 * maximum, update counts it down, and the server calls dead() when it runs out.
 */
using UnityEngine;

/// <summary>
/// 技能產生的小型實體(召喚物、陷阱、腳印、火石...)
/// </summary>
public class Minion : AssetsPoint
{
    [ShowInInspector("存活時間(0為永久)")]
    public float lifeTime;//時間到變成-1

    float lifeTimeMax;
    SkillData _skill;

    /// <summary>
    /// 產生它的技能(可能是null)
    /// </summary>
    public SkillData skill
    {
        get { return _skill; }
    }

    public Vector2 dir
    {
        set { forward = value; }
    }

    protected override void start()
    {
        base.start();
        lifeTimeMax = lifeTime;
    }

    protected override void update()
    {
        base.update();
        // A value of zero never counts down, and -1 after expiry stops any further counting.
        if (lifeTime > 0 && !isDead)
        {
            lifeTime -= Time.deltaTime;
            if (lifeTime <= 0)
            {
                lifeTime = -1;//時間到死亡,不算被打死
                if (isServer)
                {
                    dead();
                }
            }
        }
    }

    public void setSkill(SkillData skill)
    {
        _skill = skill;
    }

    /// <summary>
    /// 重新計算存活時間(再踩一次腳印)
    /// </summary>
    public void resetLifetime(byte level)
    {
        this.level = level;
        // Restores the value captured in start, e.g. 5 seconds again, even after expiry has set
        // -1.
        lifeTime = lifeTimeMax;
    }
}
