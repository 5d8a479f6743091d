/*
 * Runs player and creature skills on the server and mirrors their visible results to clients. A
 * request goes through useSkill to doUseSkill, which picks a handler by SkillType. Handlers spawn
 * attack areas, bullets, minions, items or thorn entities, or move the caster by dash or flash.
 * They then call ClientRpc methods so every client creates the matching effects. Hits end in
 * applyAttack, which builds an AttackInfo from the skill and passes it to the target's hurt.
 * Bullets and minions are sent to clients as GameObjects plus a skill index, which each client
 * resolves again through data.getSkillData.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class BattleModule : NetModuleBase
{
    /// <summary>
    /// Vertical offset added to effect positions in the dash and flash RPCs, so effects sit above
    /// the entity's position rather than at it.
    /// </summary>
    private const float SHOOT_POS_Y = 0.5f;
    #region Common
    public BattleModule()
    {
    }

    //filter in attack area
    public bool filter(Entity self, Entity other, SkillData skill)
    {
        if (self == other)
        {
            return false;
        }
        if (skill != null)
        {
            if (skill.ignoreSelf && self.camp == other.camp)
            {
                return false;
            }
            if (skill.ignoreEnemy && self.camp != other.camp)
            {
                return false;
            }
        }

        return true;
    }

    //main execute method
    public void useSkill(Entity self, UseSkillRequest request)
    {
        if (isServer)
        {
            doUseSkill(self, request);
        }
    }

    private void doUseSkill(Entity self, UseSkillRequest request)
    {
        if (isNotServer)
        {
            return;
        }
        SkillData skill = request.skill;

        // Types with no case here fall through and do nothing. AddBuff assumes the caster is a
        // Creature, because applySkillBuff receives the result of the as-cast directly.
        switch (skill.type)
        {
            case SkillType.Hit:
                {
                    doAttack(self, request);
                    break;
                }
            case SkillType.Shoot:
                {
                    doShoot(self, request);
                    break;
                }
            case SkillType.Block:
                {
                    block(self, request);
                    break;
                }
            case SkillType.Dash:
                {
                    dash(self, request);
                    break;
                }
            case SkillType.Flash:
                {
                    flash(self, request);
                    break;
                }
            case SkillType.Summon:
                {
                    summon(self, request);
                    break;
                }
            case SkillType.AddBuff:
                {
                    addBuff(self as Creature, skill);
                    break;
                }
            case SkillType.Thorn:
                {
                    thorn(self, request);
                    break;
                }
        }
    }


    private void addBuff(Creature self, SkillData skill)
    {
        applySkillBuff(skill, self, self);
    }

    /// <summary>
    /// Rolls each SkillBuffData of the skill separately, so one cast can apply several buffs, one
    /// or none. A chance of 0 means the buff is always applied. Otherwise the buff applies only
    /// when the chance is above the draw r from MyUtility.random(0, 1). For example, with chances
    /// 0.3 a draw of 0.25 applies it and a draw of 0.6 does not. Each buff is created by buffModule
    /// with caster as source and passed to target.addBuff.
    /// </summary>
    public void applySkillBuff(SkillData skill, Entity caster, Creature target)
    {
        if (isServer && skill != null && skill.buffs != null)
        {
            foreach (SkillBuffData sbd in skill.buffs)
            {
                float r = MyUtility.random(0f, 1f);
                if (sbd.chances == 0 || sbd.chances > r)
                {
                    Buff buff = myGame.buffModule.createBuff(sbd.name, caster, sbd.acc, sbd.accLimit);
                    target.addBuff(buff);
                }
            }
        }
    }

    #endregion

    #region Attack
    /// <summary>
    /// Melee hit. The creature's statureSize scales both reach and area size. For example, dir
    /// (1,0), skill.dis 1 and statureSize 1.5 put hitPos 1.5 units ahead, and skill.size 2 gives an
    /// area size of 2 * 1.5 * 0.5 = 1.5. self must be a Creature, since crt is used without a null
    /// check.
    /// </summary>
    private void doAttack(Entity self, UseSkillRequest request)
    {
        Creature crt = self as Creature;

        float bodySize = crt.buffSub.statureSize;
        Vector2 hitPos = crt.pos + request.dir * request.skill.dis * bodySize;

        // Blocking skills raise the block toward the hit point for the whole area lifetime, before
        // the dash moves the creature.
        if (request.skill.block)
        {
            crt.block(hitPos - crt.pos, request.skill.lifeTime);
        }
        crt.dash(request.dir, request.skill.dashPower);

        // The spawned AttackArea holds the owner and request so that onAttackAreaCollide can
        // rebuild the hit later without extra state. It is also stored on crt.atkArea so the
        // creature can reach its current area.
        AttackArea aa = MyWorld.instantiate(data.attackArea, hitPos, Quaternion.identity) as AttackArea;
        aa.onCollideAct = onAttackAreaCollide;
        aa.lifeTime = request.skill.lifeTime;
        aa.size = request.skill.size * bodySize * 0.5f;
        aa.owner = crt;
        aa.request = request;
        MyWorld.add(aa.gameObject);

        crt.atkArea = aa;

        // Clients receive only the request and the computed hit position. They spawn the origin
        // effect there, rotated to the attack direction.
        Rpc_doAttack(request, hitPos);
    }

    [ClientRpc]
    private void Rpc_doAttack(UseSkillRequest request, Vector2 hitPos)
    {
        if (request.skill.prefabOrigin != null)
        {
            float dirAngle = MyUtility.v2ToAngle(request.dir);
            GameObject obj = MyWorld.instantiate(request.skill.prefabOrigin, hitPos, Quaternion.Euler(0, 0, dirAngle)) as GameObject;
            MyWorld.add(obj);
        }
    }

    /// <summary>
    /// Collision callback for attack areas from doAttack and dash. Only AssetsPoint entities can be
    /// hurt. The owner and request come from the area itself, so one callback serves every area.
    /// </summary>
    private void onAttackAreaCollide(AttackArea aa, Entity ent)
    {
        AssetsPoint ap = ent as AssetsPoint;
        if (ap == null)
        {
            return;
        }
        Entity self = aa.owner;
        UseSkillRequest request = aa.request;
        if (filter(self, ap, request.skill))
        {
            applyAttack(self, ap, request);
        }
    }

    /// <summary>
    /// Variant for callers that already know the target. It applies the same camp filter using
    /// request.target.
    /// </summary>
    public void onAttackCollide(Creature self, UseSkillRequest request)
    {
        if (filter(self, request.target, request.skill))
        {
            applyAttack(self, request.target, request);
        }
    }

    /// <summary>
    /// The attack direction defaults to request.dir when the caller passes none. The zero vector
    /// counts as "none", so an explicit zero direction also falls back to request.dir.
    /// </summary>
    private void applyAttack(Entity self, AssetsPoint target, UseSkillRequest request, Vector2 attackDir = default(Vector2))
    {
        if (!isServer)
        {
            return;
        }
        if (attackDir == default(Vector2))
        {
            attackDir = request.dir;
        }

        SkillData skill = request.skill;
        AttackInfo ai = createAttackInfo(self, attackDir, skill);
        target.hurt(ai);
    }

    /// <summary>
    /// Copies the damage-related fields of the skill into a fresh AttackInfo. When the debug
    /// superPower flag is set and the attacker is the local player, damage is multiplied by ten,
    /// for example 12 becomes 120.
    /// </summary>
    public AttackInfo createAttackInfo(Entity self, Vector2 attackDir, SkillData skill)
    {
        AttackInfo ai = new AttackInfo();
        ai.owner = self;
        ai.attackDir = attackDir;
        ai.skill = skill;
        ai.damage = skill.damage;
        ai.hurtTime = skill.hurtTime;
        ai.countHurtDefend = skill.countHurtDefend;
        ai.attackBackPower = skill.attackBackPower;
        if (DebugModule.info.superPower && self == myGame.player)
        {
            ai.damage = ai.damage * 10;
        }

        return ai;
    }

    #endregion Attack

    #region Shoot
    /// <summary>
    /// Chooses where bullets start. The base is skill.dis ahead along request.dir, measured from
    /// request.pos when isExtraPos is true, otherwise from the caster's position.
    /// </summary>
    public void doShoot(Entity self, UseSkillRequest request, bool isExtraPos = false, bool hasExtraSoundPlay = false)
    {
        SkillData skill = request.skill;

        Vector2 selfPos;
        if (isExtraPos)
        {
            selfPos = request.pos + request.dir * skill.dis;
        }
        else
        {
            selfPos = self.pos + request.dir * skill.dis;
        }

        doShoot(self, request, selfPos, hasExtraSoundPlay);
    }

    private void doShoot(Entity self, UseSkillRequest request, Vector2 selfPos, bool hasExtraSoundPlay)
    {
        SkillData skill = request.skill;
        // A count of zero or less logs an error and fires nothing. Several bullets with angleRange
        // 0 only log a warning, and all of them then fly the same way.
        int bulletCount = skill.count;
        if (bulletCount <= 0)
        {
            Debug.LogError("未設定子彈數量" + skill.skillName);
            return;
        }
        if (bulletCount > 1 && skill.angleRange == 0)
        {
            Debug.LogWarning("複數子彈未設定散射角度" + skill.skillName);
        }
        float startAngle = 0;
        float addAngle = 0;
        // Spreads bullets evenly across angleRange, centred on the aim. For example, count 3 with
        // angleRange 30 gives startAngle -15 and step 15, so the rotations are -15, 0 and 15
        // degrees. A single bullet keeps the exact aim, and the guard avoids dividing by zero.
        if (bulletCount > 1)
        {
            startAngle = -skill.angleRange / 2;
            addAngle = skill.angleRange / (bulletCount - 1);
        }

        Vector2 dir = request.dir;

        if (self == null)
        {
            return;
        }
        // The spawn loop is passed to invoke together with skill.delayTime. The values it uses
        // (dir, selfPos, counts) are captured now, so later changes to the request do not move the
        // volley.
        invoke(() =>
        {
            for (int i = 0; i < bulletCount; i++)
            {
                Vector2 newDir = dir;
                if (bulletCount > 1)
                {
                    newDir = Quaternion.Euler(0, 0, startAngle + addAngle * i) * dir;
                }
                // The bullet kind comes from the skill's prefab name, or data.defaultBulletID when
                // no prefab is set. Each bullet appears one unit past selfPos along its own
                // rotated direction.
                string bulletID = data.defaultBulletID;
                if (skill.prefab != null)
                {
                    bulletID = skill.prefab.name;
                }
                Bullet bullet = myGame.entityFactory.createBullet(bulletID, selfPos + newDir, (byte)skill.level);
                Entity target = request.target;
                byte camp = 99;
                if (self != null)
                {
                    camp = self.camp;
                }
                // Only the spawned object, owner, target, skill index, camp and direction cross
                // the network. Each client rebuilds the bullet's setup in Rpc_onCreateBullet.
                Rpc_onCreateBullet(bullet.gameObject, self ? self.gameObject : null, target ? target.gameObject : null, skill.index, camp, newDir);
            }
            if (hasExtraSoundPlay && self != null)
            {
                playSkillSound(skill, self, true);
            }
        }, skill.delayTime, 0f);

        // The muzzle effect is placed at selfPos plus one unit along the aim, raised 0.4 units,
        // and is sent right away rather than inside the invoke.
        Rpc_performShootEffect(request, selfPos + dir + new Vector2(0, 0.4f));
    }

    /// <summary>
    /// Runs on every client. The bullet's owner becomes the shooter's own owner when it has one, so
    /// bullets from minions or other bullets count as the original caster's. Pattern 0 bullets get
    /// no target. Pattern 1 bullets get the target, and on the server also a network transform so
    /// their position is synced.
    /// </summary>
    [ClientRpc]
    private void Rpc_onCreateBullet(GameObject bulletObj, GameObject selfObj, GameObject targetObj, ushort skillIndex, byte camp, Vector2 dir)
    {
        Bullet bullet = bulletObj.GetComponent<Bullet>();
        Entity self = selfObj ? selfObj.GetComponent<Entity>() : null;
        Entity target = targetObj ? targetObj.GetComponent<Entity>() : null;
        if (self != null)
        {
            if (self.owner != null)
            {
                bullet.owner = self.owner;
            }
            else
            {
                bullet.owner = self;
            }
        }
        else
        {
            bullet.owner = null;
        }

        SkillData skill = data.getSkillData(skillIndex);
        if (skill.pattern == 0)
        {
            bullet.setSkill(skill, null);
        }
        else if (skill.pattern == 1)
        {
            bullet.setSkill(skill, target);
            if (isServer)
            {
                bullet.addNetworkTransform();
            }
        }
        bullet.Networkcamp = camp;
        bullet.Networkdir = dir;
    }

    [ClientRpc]
    private void Rpc_performShootEffect(UseSkillRequest request, Vector2 pos)
    {
        if (request.skill.prefabOrigin != null)
        {
            float dirAngle = MyUtility.v2ToAngle(request.dir);
            GameObject obj = MyWorld.instantiate(request.skill.prefabOrigin, pos, Quaternion.Euler(0, 0, dirAngle)) as GameObject;
            MyWorld.add(obj);
        }
    }


    #region other shoot method
    private void shoot(Entity self, UseSkillRequest request)
    {
        if (request.target)
        {
            applyAttack(self, request.target, request);
        }
    }

    private void aoeShoot(Entity self, UseSkillRequest request)
    {
        SkillData skill = request.skill;
        foreach (Entity target in myGame.world.allEntList)
        {
            if (!(target is AssetsPoint))
            {
                continue;
            }

            AssetsPoint ap = target as AssetsPoint;
            if (ap.isPenetrate && skill.doCheckPenetrate)
            {
                continue;
            }

            if (!filter(self, ap, request.skill))
            {
                continue;
            }

            if (distance(self, ap, DisCompare.Greater, skill.range))
            {
                continue;
            }

            if (Vector2.Angle(request.dir, ap.pos - self.pos) > skill.angleRange)
            {
                continue;
            }

            applyAttack(self, ap, request, ap.pos - self.pos);
        }
    }

    private void aoeAttack(Entity self, UseSkillRequest request)
    {
        SkillData skill = request.skill;
        foreach (Entity target in myGame.world.allEntList)
        {
            if (!(target is AssetsPoint))
            {
                continue;
            }

            AssetsPoint ent = (AssetsPoint)target;
            if (!filter(self, ent, request.skill))
            {
                continue;
            }

            if (distance(self, ent, DisCompare.LessEqual, skill.range))
            {
                applyAttack(self, ent, request, ent.pos - request.pos);
            }
        }
    }

    #endregion other shoot method
    #endregion Shoot

    #region Block
    /// <summary>
    /// Block only works for Creature casters. Other entity types ignore it.
    /// </summary>
    private void block(Entity self, UseSkillRequest request)
    {
        if (self is Creature)
        {
            Creature crt = self as Creature;
            crt.block(request.dir, request.skill.lifeTime);
        }
    }
    #endregion

    #region Dash
    /// <summary>
    /// Dash pushes the creature along request.dir, applies the skill's buffs to itself, and leaves
    /// an AttackArea at the starting position using the same collide callback as melee hits. The
    /// area has no size set here, unlike the one in doAttack.
    /// </summary>
    private void dash(Entity self, UseSkillRequest request)
    {
        SkillData skill = request.skill;
        if (self is Creature)
        {
            Creature crt = self as Creature;
            crt.dash(request.dir, skill.dashPower);
            applySkillBuff(skill, crt, crt);

            AttackArea aa = MyWorld.instantiate(data.attackArea, crt.pos, Quaternion.identity) as AttackArea;
            aa.onCollideAct = onAttackAreaCollide;
            aa.lifeTime = request.skill.lifeTime;
            aa.owner = crt;
            aa.request = request;
            MyWorld.add(aa.gameObject);

            Rpc_dash(request, self.pos, crt.gameObject);
        }
    }

    /// <summary>
    /// Client side of a dash, also run on the host. Unless the skill is penetrating, the creature
    /// moves to the Default layer for the skill lifetime and is then restored to the Creature
    /// layer. The isPenetrate flag is set for the same span. The prefabTarget effect is parented to
    /// the creature so it follows the dash.
    /// </summary>
    [ClientRpc]
    private void Rpc_dash(UseSkillRequest request, Vector2 originPos, GameObject crtObj)
    {
        Creature crt = crtObj.GetComponent<Creature>();
        float dirAngle = MyUtility.v2ToAngle(request.dir);
        if (request.skill.prefabOrigin != null)
        {
            GameObject obj = MyWorld.instantiate(request.skill.prefabOrigin, crt.pos, Quaternion.Euler(0, 0, dirAngle)) as GameObject;
            obj.transform.position = new Vector3(originPos.x, originPos.y + SHOOT_POS_Y, 0);
            MyWorld.add(obj);
        }
        if (request.skill.prefabTarget != null)
        {
            GameObject targetObj = null;
            targetObj = MyWorld.instantiate(request.skill.prefabTarget, crt.pos, Quaternion.Euler(0, 0, dirAngle)) as GameObject;
            targetObj.transform.position = new Vector3(originPos.x, originPos.y + SHOOT_POS_Y, 0);
            targetObj.transform.parent = crt.transform;
        }
        if (!request.skill.isPenetrate)
        {
            crt.gameObject.layer = LayerMask.NameToLayer("Default");
        }
        crt.isPenetrate = true;
        invoke(() =>
        {
            if (!request.skill.isPenetrate)
            {
                crt.gameObject.layer = LayerMask.NameToLayer("Creature");
            }

            // Chained skills start only on the server, after the dash lifetime ends. They go
            // through performNextSkill with the dashing creature as source.
            if (isServer)
            {
                if (!string.IsNullOrEmpty(request.skill.nextSkill))
                {
                    SkillData nextSkill = data.getSkillData(request.skill.nextSkill);
                    myGame.battleModule.performNextSkill(crt, nextSkill);
                }
            }
            crt.isPenetrate = false;
        }, request.skill.lifeTime, 0f);
    }
    #endregion

    #region Summon
    /// <summary>
    /// Summon at a position the caller chooses, with no range clamp or wall check, unlike summon.
    /// The skill's buffs go to the caster only when isBuffSelf is set and the caster is a Creature.
    /// </summary>
    public void sysSummon(Entity self, UseSkillRequest request, Vector2 pos)
    {
        SkillData skill = request.skill;
        doSummon(skill.index, self, pos, MyUtility.v2ToAngleB(request.dir));
        if (skill.isBuffSelf)
        {
            Creature crt = self as Creature;
            if (crt)
            {
                applySkillBuff(skill, crt, crt);
            }
        }
    }
    /// <summary>
    /// Puts the summon point between skill.range and skill.dis from the caster, along the aim. For
    /// example, with dis 5 and range 2, a point 8 away is pulled to 5, a point 1 away is pushed out
    /// to 2, and a point 3 away is used as is.
    /// </summary>
    private void summon(Entity self, UseSkillRequest request)
    {
        SkillData skill = request.skill;

        Vector2 summonPos;
        Vector2 dir = request.pos - self.pos;
        //在技能範圍內則召喚在制定位置 ,超過範圍則在限制範圍
        if (distance(self, request.pos, DisCompare.Greater, skill.dis))
        {
            summonPos = self.pos + dir.normalized * skill.dis;
        }
        else if (distance(self, request.pos, DisCompare.Less, skill.range))
        {
            summonPos = self.pos + dir.normalized * skill.range;
        }
        else
        {
            summonPos = request.pos;
        }

        //在不遠於技能範圍內找尋 障礙&牆 避免召喚後好多東西被卡住 
        if (request.skill.hasTag("free"))
        {

        }
        else
        {
            summonNotWallPos(ref summonPos, self.pos, skill.dis);
        }


        doSummon(skill.index, self, summonPos, MyUtility.v2ToAngleB(dir));

        if (skill.isBuffSelf)
        {
            Creature crt = self as Creature;
            if (crt)
            {
                applySkillBuff(skill, crt, crt);
            }
        }
    }

    /// <summary>
    /// Spawns skill.count copies of the entity named by skill.str, spread over angleRange in the
    /// same way as bullets. An empty str spawns nothing. Item entries are dropped as items, and
    /// anything else is created through entityFactory with an owner and, for minions, the skill.
    /// </summary>
    private void doSummon(ushort skillIndex, Entity self, Vector2 pos, byte dir)
    {
        SkillData skillData = data.getSkillData(skillIndex);
        int summonCount = skillData.count;
        float angle = 0;
        float angleAdd = 0;
        if (summonCount > 1)
        {
            angle = -skillData.angleRange / 2;
            angleAdd = skillData.angleRange / (summonCount - 1);
        }

        if (!string.IsNullOrEmpty(skillData.str))
        {
            for (int i = 0; i < summonCount; i++)
            {
                EntityData ed = data.getEntityData(skillData.str);
                if (ed is ItemData)
                {
                    Vector2 iPos = Vector2.zero;
                    // A single item drops exactly at pos. With several items, each is offset
                    // angleDis along angleOrigion rotated by its spread angle.
                    if (summonCount != 1)
                    {
                        iPos = (Vector2)(Quaternion.Euler(0, 0, angle + angleAdd * i) * MyUtility.angleToV2(skillData.angleOrigion).normalized * skillData.angleDis);
                    }
                    ItemInfo item = myGame.itemModule.create(skillData.str);
                    myGame.itemModule.drop(pos + iPos, item, 0, 0, 0f);
                }
                else
                {
                    Vector2 newDir = MyUtility.angleToV2(dir).normalized;
                    // Creatures are always offset by angleDis along the summon direction rotated
                    // by their spread angle. With one summon the rotation is 0, so it sits
                    // angleDis straight ahead.
                    newDir = (Vector2)(Quaternion.Euler(0, 0, angle + angleAdd * i) * MyUtility.angleToV2B(dir).normalized * skillData.angleDis);
                    Entity ent = myGame.entityFactory.create(skillData.str, pos + newDir, (byte)(skillData.level), true);

                    // The owner collapses one level: the caster's own owner if it has one,
                    // otherwise the caster. A summon made by a minion or bullet therefore belongs
                    // to the original caster.
                    Entity owner = null;
                    if (self != null)
                    {
                        if (self.owner == null)
                        {
                            owner = self;
                        }
                        else
                        {
                            owner = self.owner;
                        }
                    }
                    if (ent is Minion)
                    {
                        Minion minion = ent as Minion;
                        // Shield minions follow their owner, and that owner is the direct caster,
                        // not the collapsed owner.
                        if (minion is ShieldMinion)
                        {
                            ShieldMinion sm = minion as ShieldMinion;
                            sm.NetworkfollowOwner = true;
                            owner = self;
                        }
                        minion.setOwner(owner);
                        minion.setSkill(skillData);
                        Rpc_onCreateMinion(ent ? ent.gameObject : null, skillData.index, (byte)i, MyUtility.v2ToAngleB(newDir), self.camp);
                    }
                    else
                    {
                        ent.setOwner(owner);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs on every client for each summoned minion. The appearance delay is staggered by index,
    /// for example the fourth minion (i = 3) waits 0.3 seconds. Camp is copied only when the skill
    /// sets ignoreSelf. The facing is decoded from the byte angle sent by the server.
    /// </summary>
    [ClientRpc]
    private void Rpc_onCreateMinion(GameObject minionObj, ushort skillIndex, byte i, byte dir, byte camp)
    {
        Minion minion = minionObj ? minionObj.GetComponent<Minion>() : null;
        SkillData skillData = data.getSkillData(skillIndex);
        DelayAppear da = minion.GetComponent<DelayAppear>();
        if (da)
        {
            da.delayTime = i * 0.1f;
        }
        if (skillData.ignoreSelf)
        {
            minion.Networkcamp = camp;
        }
        minion.dir = MyUtility.angleToV2B(dir);
    }
    #endregion

    #region Flash
    /// <summary>
    /// Starts a follow-up skill from an entity such as a bullet or a dashing creature, on the
    /// server only. Summon, Flash, Dash and Shoot are handled, and other types are ignored. Summon
    /// places its spawn skill.dis ahead of the source along its forward. Dash runs only for
    /// Creature sources. Shoot aims along a Bullet's dir when the source is a Bullet, and along
    /// forward otherwise.
    /// </summary>
    public void performNextSkill(Entity bullet, SkillData nextSkill, bool fix = false, bool hasExtraSoundPlay = false)
    {
        if (isNotServer)
        {
            return;
        }
        if (nextSkill.type == SkillType.Summon)
        {
            SkillData skill = data.getSkillData(nextSkill.index);
            Vector2 pos = bullet.pos + bullet.forward * skill.dis;
            doSummon(skill.index, bullet, pos, MyUtility.v2ToAngleB(bullet.forward));
        }
        else if (nextSkill.type == SkillType.Flash)
        {
            UseSkillRequest request = new UseSkillRequest();
            request.skill = nextSkill;
            flash(bullet, request);
        }
        else if (nextSkill.type == SkillType.Dash)
        {
            if (bullet is Creature)
            {
                UseSkillRequest request = new UseSkillRequest();
                request.skill = nextSkill;
                request.dir = bullet.forward;
                dash(bullet, request);
            }
        }
        else if (nextSkill.type == SkillType.Shoot)
        {
            UseSkillRequest request = new UseSkillRequest();
            request.skill = nextSkill;
            request.dir = bullet.forward;
            if (bullet is Bullet)
            {
                Bullet natureBullet = bullet as Bullet;
                request.dir = natureBullet.dir;
            }
            doShoot(bullet, request, false, hasExtraSoundPlay);
        }
    }

    /// <summary>
    /// Teleport skills. The pattern picks the rule for the destination. In the patterns that test
    /// it, an isImprisonment result of 0 keeps the caster in place while the effects still play.
    /// The caster is assumed to be a Creature when isBuffSelf is set, since crt is passed on
    /// unchecked.
    /// </summary>
    public void flash(Entity self, UseSkillRequest request)
    {
        SkillData skill = request.skill;
        Creature crt = self as Creature;
        if (skill.isBuffSelf)
        {
            applySkillBuff(skill, crt, crt);
        }
        // Pattern 0 teleports toward request.pos, at most skill.dis away, and then pulls the point
        // out of walls. For example, with dis 6, a click 4 away lands there and a click 10 away
        // lands 6 along that line.
        if (skill.pattern == 0)
        {
            Vector2 targetPos;
            Vector2 originPos = self.pos;
            float dis = skill.dis;
            if (distance(self, request.pos, DisCompare.Less, skill.dis))
            {
                targetPos = request.pos;
                dis = distance(self, request.pos);
            }
            else
            {
                Vector2 dir = request.pos - self.pos;
                Vector2 maxTargetPos = self.pos + dir.normalized * skill.dis;
                targetPos = maxTargetPos;
            }

            flashNotWallPos(ref targetPos, originPos, dis);

            if (crt && crt.isImprisonment() == 0)
            {
                targetPos = originPos;
            }

            self.flyTo(targetPos);
            performFlashEffect(request, originPos, targetPos);
        }
        else if (skill.pattern == 1)
        {
            Vector2 targetPos = self.pos;
            Vector2 originPos = self.pos;
            performEffectForSelf(request, originPos, self);
            if (self.isSelf)
            {
                SoundRequest sr = new SoundRequest();
                sr.name = "sound_whiteTimeback_use";
                soundMod.play(sr);
            }
            invoke(() =>
            {
                originPos = self.pos;
                self.flyTo(targetPos);
                performFlashEffect(request, originPos, targetPos);
                if (crt && crt.isImprisonment() == 0)
                {
                    originPos = self.pos;
                    self.flyTo(self.pos);
                }
                else
                {
                    originPos = self.pos;
                    self.flyTo(targetPos);
                }
                performFlashEffect(request, originPos, targetPos);
            }, skill.lifeTime, 0f);
        }
        else if (skill.pattern == 2)
        {
            Vector2 targetPos = myGame.mapModule.safePos(default(Vector2), 0f, 0f, default(Rect), false, true);
            Vector2 originPos = self.pos;
            if (crt && crt.isImprisonment() == 0)
            {
                self.flyTo(self.pos);
            }
            else
            {

                self.flyTo(targetPos);
            }
            performFlashEffect(request, originPos, targetPos);
        }
        else if (skill.pattern == 3)
        {
            Vector2 oldPos = self.pos;
            Vector2 targetPos = self.pos;
            float minAngle = float.PositiveInfinity;
            bool hasFind = false;
            Entity targetObj = null;
            foreach (Entity ent in myGame.world.allEntList)
            {
                if (ent.kindID == skill.str)
                {
                    if (distance(ent.pos, oldPos, DisCompare.Greater, skill.dis))
                    {
                        continue;
                    }
                    if (distance(ent, request.pos, DisCompare.Less, skill.range))
                    {
                        hasFind = true;
                        targetPos = request.pos;
                        float dis = distance(targetPos, oldPos);
                        flashNotWallPos(ref targetPos, oldPos, dis);
                        break;
                    }

                    float angle = Vector2.Angle(request.pos - oldPos, ent.pos - oldPos);
                    if (angle < minAngle)
                    {
                        minAngle = angle;
                        targetObj = ent;
                    }
                }
            }

            if (!hasFind && targetObj != null)
            {
                Vector2 pos = myGame.mapModule.safePos(targetObj.pos, skill.range, 0f, default(Rect), false, false);
                if (pos != Vector2.zero)
                {
                    targetPos = pos;
                }
            }

            if (crt && crt.isImprisonment() == 0)
            {
                targetPos = oldPos;
            }
            self.flyTo(targetPos);
            performFlashEffect(request, oldPos, targetPos);
        }
        else if (skill.pattern == 4)
        {
            Vector2 oldPos = self.pos;
            Vector2 targetPos = self.pos;
            foreach (Entity ent in myGame.world.allEntList)
            {
                if (!(ent is Creature) || self == ent || ent.isHide)
                {
                    continue;
                }

                if (distance(ent.pos, oldPos, DisCompare.Greater, skill.dis))
                {
                    continue;
                }

                if ((ent as Creature).isDead)
                {
                    continue;
                }

                if (distance(ent, request.pos, DisCompare.Less, skill.range))
                {
                    targetPos = request.pos;
                    float dis = distance(targetPos, oldPos);
                    flashNotWallPos(ref targetPos, oldPos, dis);
                    break;
                }
            }

            if (crt && crt.isImprisonment() == 0)
            {
                targetPos = oldPos;
            }
            self.flyTo(targetPos);
            performFlashEffect(request, oldPos, targetPos);
        }
    }
    #endregion Flash

    #region 召喚物到牆上檢查
    /// <summary>
    /// Moves a summon point out of walls and buildings. It first samples the 8 tile cells around
    /// the point at a 0.2 offset. If none is blocked, the point stays unchanged. If one is blocked,
    /// it raycasts the Wall layer from the origin and takes the farthest hit that, stepped back 0.2
    /// units, lies on a non-wall tile. It then steps back 0.2 units at a time, up to 20 times,
    /// until the neighbourhood is clear.
    /// </summary>
    private void summonNotWallPos(ref Vector2 targetPos, Vector2 originPos, float dis, bool isOnlyWall = false)
    {
        Vector2 dir = (targetPos - originPos).normalized;
        float step = 0.2f;

        ushort tileIndex;
        int x, y;
        bool hasUnstable = false;
        for (int i = 0; i < 8; i++)
        {
            x = Mathf.RoundToInt(targetPos.x + MyUtility.circle_8[i, 0] * step);
            y = Mathf.RoundToInt(targetPos.y + MyUtility.circle_8[i, 1] * step);
            tileIndex = myGame.mapModule.getTile(x, y);
            if (Map.isWall(tileIndex) || myGame.mapModule.hasBuilding(x, y))
            {
                hasUnstable = true;
                break;
            }
        }

        float minusStep = 0.2f;
        float backDis = 0;
        float maxBackDis = distance(targetPos, originPos);
        if (hasUnstable)
        {
            int mask = 1 << LayerMask.NameToLayer("Wall");
            RaycastHit2D[] hits = Physics2D.RaycastAll(originPos, dir, dis, mask);
            float maxdis = 0;
            // dir now has length 0.2, so each back step, and the fallback of origin plus dir *
            // 0.1, are in these small units. The fallback is 0.02 units from the origin, used once
            // the total step-back reaches the original distance.
            dir *= minusStep;
            for (int i = 0; i < hits.Length; i++)
            {
                RaycastHit2D hit = hits[i];
                dis = hit.distance;
                Vector2 hitPos = hit.point;
                hitPos -= dir;
                tileIndex = myGame.mapModule.getTile(hitPos);
                if (!Map.isWall(tileIndex) && dis > maxdis)
                {
                    maxdis = dis;
                    targetPos = hitPos;
                }
            }

            for (int i = 0; i < 20; i++)
            {
                hasUnstable = false;
                for (int j = 0; j < 8; j++)
                {
                    x = Mathf.RoundToInt(targetPos.x + MyUtility.circle_8[j, 0] * step);
                    y = Mathf.RoundToInt(targetPos.y + MyUtility.circle_8[j, 1] * step);
                    tileIndex = myGame.mapModule.getTile(x, y);
                    if (Map.isWall(tileIndex) || myGame.mapModule.hasBuilding(x, y))
                    {
                        hasUnstable = true;
                        break;
                    }
                }

                if (hasUnstable)
                {
                    targetPos -= dir;
                    backDis += minusStep;
                    if (backDis >= maxBackDis)
                    {
                        targetPos = originPos + dir * 0.1f;
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }
    }
    #endregion

    #region 閃現到牆上檢查
    /// <summary>
    /// Flash version of the wall check. It acts only when the target tile itself is a wall or a
    /// building. Raycast hits are stepped back 0.4 units, and the farthest one on a non-wall tile
    /// wins. The point then moves back 0.4 units at a time, at most 20 times (8 units), while a
    /// building occupies the rounded cell. Walls are not rechecked in that loop.
    /// </summary>
    private void flashNotWallPos(ref Vector2 targetPos, Vector2 originPos, float dis)
    {
        ushort tileIndex = myGame.mapModule.getTile(targetPos);
        int x = Mathf.RoundToInt(targetPos.x);
        int y = Mathf.RoundToInt(targetPos.y);
        if (Map.isWall(tileIndex) || myGame.mapModule.hasBuilding(x, y))
        {
            Vector2 dir = (targetPos - originPos).normalized;

            int mask = 1 << LayerMask.NameToLayer("Wall");
            RaycastHit2D[] hits = Physics2D.RaycastAll(originPos, dir, dis, mask);
            float maxdis = 0;
            dir *= 0.4f;
            for (int i = 0; i < hits.Length; i++)
            {
                RaycastHit2D hit = hits[i];
                dis = hit.distance;
                Vector2 hitPos = hit.point;
                hitPos -= dir;
                tileIndex = myGame.mapModule.getTile(hitPos);
                if (!Map.isWall(tileIndex) && dis > maxdis)
                {
                    maxdis = dis;
                    targetPos = hitPos;
                }
            }

            for (int i = 0; i < 20; i++)
            {
                x = Mathf.RoundToInt(targetPos.x);
                y = Mathf.RoundToInt(targetPos.y);
                if (myGame.mapModule.hasBuilding(x, y))
                {
                    targetPos -= dir;
                }
                else
                {
                    break;
                }
            }
        }
    }
    #endregion

    #region perform flash effect
    /// <summary>
    /// Sends the origin and target effects of a teleport to all clients. Effects are placed
    /// SHOOT_POS_Y above each point, and either effect is skipped when its prefab is null.
    /// </summary>
    private void performFlashEffect(UseSkillRequest request, Vector2 originPos, Vector2 targetPos)
    {
        Rpc_performFlashEffect(request, originPos, targetPos);
    }


    [ClientRpc]
    private void Rpc_performFlashEffect(UseSkillRequest request, Vector2 originPos, Vector2 targetPos)
    {
        if (request.skill.prefabOrigin != null)
        {
            GameObject EffectObj = GameObject.Instantiate(request.skill.prefabOrigin);
            EffectObj.transform.position = new Vector2(originPos.x, originPos.y + SHOOT_POS_Y);
            MyWorld.add(EffectObj);
        }
        if (request.skill.prefabTarget != null)
        {
            GameObject EffectObj = GameObject.Instantiate(request.skill.prefabTarget);
            EffectObj.transform.position = new Vector2(targetPos.x, targetPos.y + SHOOT_POS_Y);
            MyWorld.add(EffectObj);
        }
    }

    private void performEffectForSelf(UseSkillRequest request, Vector2 settingPos, Entity self)
    {
        Rpc_performEffectForSelf(request, settingPos, self.gameObject);
    }

    /// <summary>
    /// Only the client whose entity is isSelf spawns the blur afterimage. Its sprite is copied from
    /// the local player's current animation direction. Direction 3 reuses the sprite for direction
    /// 1 mirrored with x scale -1, and -1 means no direction, so no sprite is set. For pattern 1
    /// every client plays the return sound after skill.lifeTime.
    /// </summary>
    [ClientRpc]
    private void Rpc_performEffectForSelf(UseSkillRequest request, Vector2 settingPos, GameObject selfObj)
    {
        Entity self = selfObj.GetComponent<Entity>();
        if (request.skill.prefab != null && self.isSelf)
        {
            GameObject EffectObj = GameObject.Instantiate(request.skill.prefab);
            BlurObj blurObj = EffectObj.GetComponent<BlurObj>();
            if (blurObj)
            {
                blurObj.transform.position = settingPos;
                MyWorld.add(blurObj);
                CharacterAnimAdapter CharAdapter = myGame.player.GetComponentInChildren<CharacterAnimAdapter>();
                if (CharAdapter)
                {
                    int nowDir = CharAdapter.getDir();
                    if (nowDir != -1)
                    {
                        if (nowDir == 3)
                        {
                            blurObj.transform.localScale = new Vector3(-1, 1, 1);
                            nowDir = 1;
                        }
                        blurObj.blurSprite = CharAdapter.sprites[nowDir].sprite;
                    }
                }

            }
            else
            {
                Debug.Log("cant find");
            }
        }
        if (request.skill.pattern == 1)
        {
            invoke(() =>
            {
                self.playSound("sound_whiteTimeback_back");
            }, request.skill.lifeTime, 0f);
        }
    }
    #endregion

    #region Thorn
    /// <summary>
    /// Builds the set of cells where thorns grow, according to the pattern. Pattern 0 is a line up
    /// to skill.dis toward the aim. Pattern 1 is a crosswise line of length skill.range at the aim
    /// point, clamped to dis. Pattern 2 is three lines facing the nearest axis. Pattern 3 is a plus
    /// shape of arm length skill.range around the caster. Any other pattern does nothing.
    /// </summary>
    private void thorn(Entity self, UseSkillRequest request)
    {
        SkillData skill = request.skill;
        Vector2[] posList = null;
        Vector2 targetPos = new Vector2();
        Vector2 dirToTargetPos = new Vector2();
        if (skill.pattern == 0)
        {
            Vector2 dir = request.pos - self.pos;
            Vector2 maxTargetPos = self.pos + dir.normalized * skill.dis;
            posList = MyUtility.findLine(self.pos, maxTargetPos);
        }
        else if (skill.pattern == 1)
        {
            if (distance(self, request.pos, DisCompare.Less, skill.dis))
            {
                targetPos = request.pos;
            }
            else
            {
                Vector2 dir = request.pos - self.pos;
                Vector2 maxTargetPos = self.pos + dir.normalized * skill.dis;
                targetPos = maxTargetPos;
            }
            dirToTargetPos = targetPos - self.pos;
            Vector2 newdir = (Vector2)(Quaternion.Euler(0, 0, 90) * dirToTargetPos.normalized);

            Vector2 topPos = targetPos + newdir * skill.range * 0.5f;
            Vector2 downPos = targetPos - newdir * skill.range * 0.5f;
            posList = MyUtility.findLine(topPos, downPos);
        }
        else if (skill.pattern == 2)
        {
            Vector2 dir = request.pos - self.pos;
            float angle = MyUtility.v2ToAngle(dir.normalized);
            Vector2 finalNormDir = new Vector2();
            // The aim angle is sorted into four 90-degree bands. For example, an angle of 100 is
            // below 135 and maps to -Vector2.right, and an angle of 350 maps to Vector2.up.
            if (angle < 45 || angle > 315)
            {
                finalNormDir = Vector2.up;
            }
            else if (angle < 135)
            {
                finalNormDir = -Vector2.right;
            }
            else if (angle < 225)
            {
                finalNormDir = -Vector2.up;
            }
            else
            {
                finalNormDir = Vector2.right;
            }
            targetPos = self.pos + finalNormDir * skill.dis;
            Vector2 newdir = (Vector2)(Quaternion.Euler(0, 0, 90) * finalNormDir);

            Vector2 topPos = targetPos + newdir * skill.range * 0.5f;
            Vector2 downPos = targetPos - newdir * skill.range * 0.5f;
            Vector2[] posList1 = MyUtility.findLine(topPos, downPos);

            // The two side lines run parallel to the facing, skill.range / 2 to each side of the
            // caster. Each is shortened at its near end by skill.count units, so here count acts
            // as a length offset, not a number of spawns.
            Vector2 newdir2 = (Vector2)(Quaternion.Euler(0, 0, 90) * finalNormDir);
            Vector2 topPos2 = self.pos + newdir2 * skill.range * 0.5f;
            Vector2 downPos2 = topPos2 + finalNormDir * skill.dis;
            topPos2 += finalNormDir * skill.count;
            Vector2[] posList2 = MyUtility.findLine(topPos2, downPos2);

            Vector2 topPos3 = self.pos - newdir2 * skill.range * 0.5f;
            downPos2 = topPos3 + finalNormDir * skill.dis;
            topPos3 += finalNormDir * skill.count;
            Vector2[] posList3 = MyUtility.findLine(topPos3, downPos2);

            // Union removes duplicate cells where the lines cross, so no cell gets two thorns.
            posList = posList1.Union(posList2).ToArray();
            posList = posList.Union(posList3).ToArray();
        }
        else if (skill.pattern == 3)
        {
            targetPos = self.pos;
            Vector2 topPos = targetPos + Vector2.up * skill.range;
            Vector2 downPos = targetPos - Vector2.up * skill.range;
            Vector2 rightPos = targetPos + Vector2.right * skill.range;
            Vector2 leftPos = targetPos - Vector2.right * skill.range;
            Vector2[] posList1 = MyUtility.findLine(topPos, downPos);
            Vector2[] posList2 = MyUtility.findLine(rightPos, leftPos);
            posList = posList1.Union(posList2).ToArray();
        }
        else
        {
            return;
        }

        //排除自己
        Vector2 oldPos = new Vector2(Mathf.RoundToInt(self.pos.x), Mathf.RoundToInt(self.pos.y));
        List<Vector2> finalPosList = new List<Vector2>();
        for (int i = 0; i < posList.Length; i++)
        {
            Vector2 pos = posList[i];
            if (oldPos == pos)
            {
                continue;
            }

            if (myGame.mapModule.hasBuilding((int)pos.x, (int)pos.y))
            {
                continue;
            }
            finalPosList.Add(pos);
        }

        // Cells are packed into byte coordinates, so the fractional part is truncated and each
        // coordinate must lie within 0 to 255 to keep its value.
        byte[] xList = new byte[finalPosList.Count];
        byte[] yList = new byte[finalPosList.Count];
        for (int i = 0; i < finalPosList.Count; i++)
        {
            xList[i] = (byte)finalPosList[i].x;
            yList[i] = (byte)finalPosList[i].y;
        }

        doThorn(self, xList, yList, skill);
    }

    /// <summary>
    /// Creates one entity per cell, owned directly by the caster. Each is registered as a building
    /// on the map, which is what the hasBuilding checks elsewhere detect, and footprints on that
    /// cell are cleared.
    /// </summary>
    private void doThorn(Entity self, byte[] xArr, byte[] yArr, SkillData skill)
    {
        for (int i = 0; i < xArr.Length; i++)
        {
            Vector2 pos = new Vector2(xArr[i], yArr[i]);
            Entity ent = myGame.entityFactory.create(skill.str, pos, 0, true);

            ent.setOwner(self);
            if (ent is Minion)
            {
                Minion minion = ent as Minion;
                minion.setSkill(skill);
            }
            myGame.mapModule.addBuilding(ent);
            myGame.footprintModule.clearFootprint((int)pos.x, (int)pos.y, true);

        }
    }

    #endregion

    #region Sound

    /// <summary>
    /// Summon and Thorn skills return false here. Every other type returns true.
    /// </summary>
    public bool isPlayOnActing(SkillData skill)
    {
        return skill.type != SkillType.Summon && skill.type != SkillType.Thorn;
    }

    /// <summary>
    /// Plays the skill's sound attached to an entity at the skill's volume. An empty sound name
    /// plays nothing. broadcast is passed through to the sound module unchanged.
    /// </summary>
    public void playSkillSound(SkillData skill, Entity ent, bool broadcast = false)
    {
        if (!string.IsNullOrEmpty(skill.sound))
        {
            SoundRequest sr = new SoundRequest();
            sr.name = skill.sound;
            sr.ent = ent;
            sr.volume = skill.soundVolume;
            sr.broadcast = broadcast;
            soundMod.play(sr);
        }
    }

    /// <summary>
    /// Same as the entity overload, but the sound is placed at a fixed world position instead of an
    /// entity.
    /// </summary>
    public void playSkillSound(SkillData skill, Vector2 pos, bool broadcast = false)
    {
        if (!string.IsNullOrEmpty(skill.sound))
        {
            SoundRequest sr = new SoundRequest();
            sr.name = skill.sound;
            sr.pos = pos;
            sr.volume = skill.soundVolume;
            sr.broadcast = broadcast;
            soundMod.play(sr);
        }
    }

    #endregion

    
}
