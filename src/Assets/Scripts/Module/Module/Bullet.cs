/*
 * Moves a skill projectile along dir each frame, steering toward the target when the skill pattern
 * is 1. Only the server counts down lifetime, checks walls and handles hits. Every ending goes
 * through explode, which marks the bullet dead, may cast the next skill and plays a broadcast
 * sound before destroying it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

// 技能射出的子彈:沿dir飛(pattern 1會追蹤目標),打到目標造成傷害,撞牆或時間到就消失並觸發nextSkill
public class Bullet : Entity
{
    const float TRACK_ANGLE_SPEED = 180;//追蹤時每秒最多轉幾度

    [SyncVar]
    public Vector2 dir;
    public SkillData skill;
    public Entity target;
    public float radius = 0.2f;
    public float lifeTime;
    public Action onChangeRotate;

    List<AssetsPoint> hitList = new List<AssetsPoint>();//穿透時每個只打一次
    bool isDead;

    public Vector2 Networkdir { get { return dir; } set { dir = value; } }

    public void setSkill(SkillData skill, Entity target)
    {
        this.skill = skill;
        this.target = target;
        lifeTime = skill.lifeTime;
        if (skill.size > 0)
        {
            // The radius is half the skill size, e.g. size 1 gives 0.5; a size of 0 or less keeps
            // 0.2.
            radius = skill.size * 0.5f;
        }
    }

    //server:追蹤子彈的位置要同步
    public void addNetworkTransform()
    {
        gameObject.AddComponent<NetworkTransform>();
    }

    protected override void update()
    {
        base.update();
        if (skill == null || isDead)
        {
            return;
        }
        if (skill.pattern == 1 && target)
        {
            Vector2 to = target.pos - pos;
            float angle = Vector2.Angle(dir, to);
            // Turning stops once dir is within 1 degree of the target.
            if (angle > 1)
            {
                float turn = Mathf.Min(angle, TRACK_ANGLE_SPEED * Time.deltaTime);
                // The turn is capped at 180 degrees per second, e.g. 3.6 degrees at 0.02 s per
                // frame. A positive 2D cross product means the target lies counterclockwise of
                // dir, so the rotation is positive.
                dir = Quaternion.Euler(0, 0, dir.x * to.y - dir.y * to.x > 0 ? turn : -turn) * dir;
                if (onChangeRotate != null)
                {
                    onChangeRotate();
                }
            }
        }
        forward = dir;
        // dir is normalized here, so speed alone sets the distance covered per second.
        pos += dir.normalized * skill.speed * Time.deltaTime;

        if (isServer)
        {
            lifeTime -= Time.deltaTime;
            if (lifeTime <= 0)
            {
                // A timeout casts the next skill only when deadExplode is set, while hitting a
                // wall always casts it.
                explode(skill.deadExplode);
            }
            else if (Map.isWall(myGame.mapModule.getTile(pos)))
            {
                explode(true);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (!isServer || isDead || skill == null)
        {
            return;
        }
        AssetsPoint ap = col.GetComponent<AssetsPoint>();
        // Filtering and damage are credited to the owner when there is one, otherwise to the
        // bullet itself.
        Entity self = owner ? owner : this;
        if (ap == null || ap.isDead || hitList.Contains(ap) || !myGame.battleModule.filter(self, ap, skill))
        {
            return;
        }
        // Penetrating targets are skipped before being added to hitList, so each later entry
        // checks them again.
        if (ap.isPenetrate && skill.doCheckPenetrate)
        {
            return;
        }
        hitList.Add(ap);

        Creature crt = ap as Creature;
        // A blocking creature stops the bullet when -dir lies within BLOCK_ANGLE of blockDir.
        // explode(false) then skips the next skill.
        if (crt && crt.isBlocking && Vector2.Angle(-dir, crt.blockDir) < Creature.BLOCK_ANGLE)
        {
            crt.onBlockBullet();
            explode(false);
            return;
        }
        ap.hurt(myGame.battleModule.createAttackInfo(self, dir, skill));
        // Penetrating skills keep flying, and hitList stops repeat hits on the same target.
        if (!skill.isPenetrate)
        {
            explode(true);
        }
    }

    void explode(bool doNextSkill)
    {
        // Set first so that update and later triggers ignore the bullet while it is being
        // destroyed.
        isDead = true;
        if (doNextSkill && !string.IsNullOrEmpty(skill.nextSkill))
        {
            myGame.battleModule.performNextSkill(this, data.getSkillData(skill.nextSkill));
        }
        if (!string.IsNullOrEmpty(skill.explodeSound))
        {
            SoundRequest req = new SoundRequest(skill.explodeSound);
            req.pos = pos;
            req.volume = skill.explodeSoundVolume;
            req.broadcast = true;
            soundMod.play(req);
        }
        destroy();
    }
}
