/*
 * Runs each hero's passive rules for one player. setup grants the hero's starting buffs, items and
 * repeating timers. The public hooks (skill use and end, hit, hurt, kill, block, item pickup)
 * branch on the hero to change buffs, cooldowns and the hero value. On the server only, update
 * calls updateHeroValue every frame to turn buff counts into skill levels and hero-value rates,
 * and it ticks the wolf bleed timers that onHit fills. setup must run after start, because it
 * reads p, which start fills from owner. Most counters are kept as buff stacks and read back with
 * getBuffAcc, so the player's buffs are the state these methods share.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroSubModule : SubModule
{
    /// <summary>
    /// Pairs an entity with the seconds since its latest qualifying wolf hit.
    /// charWolfBloodingUpdate adds Time.deltaTime to it on each server frame.
    /// </summary>
    class EntTimer
    {
        public Entity ent;
        public float time;
    }

    Player p;
    Hero hero;
    /// <summary>
    /// Pending bleed targets. charWolfBloodingAdd keeps at most one entry per entity and restarts
    /// that entry's timer on a repeat hit.
    /// </summary>
    List<EntTimer> wolfBoodingEntList = new List<EntTimer>();

    public HeroSubModule()
    {

    }

    protected override void start()
    {
        base.start();

        // Null when owner is not a Player, and every other method dereferences p without a check.
        p  = owner as Player;
    }

    protected override void onDestroy()
    {
        base.onDestroy();

        InvokeManager.cancelInvoke(this);
    }

    /// <summary>
    /// Copies p.hero once, and every hook compares against this copy, so later changes to p.hero
    /// are not followed. Calling setup a second time would add the buffs, items and invoke timers
    /// again.
    /// </summary>
    public void setup()
    {
        hero = p.hero;
        if (hero == Hero.Prisoner)
        {
            var buff = myGame.buffModule.createBuff("prisoner_dash_plus", null);
            p.addBuff(buff);

            buff = myGame.buffModule.createBuff("prisoner_ability_tenacity");
            p.addBuff(buff);

            buff = myGame.buffModule.createBuff("prisoner_shackle_buff");
            p.addBuff(buff);

            // charPrisonerStack builds prisoner_dash_count stacks while the dash is idle, and
            // those stacks later shorten the dash cooldown.
            invoke(charPrisonerStack, 1, 1);
        }
        if (hero == Hero.Octopus)
        {
            var buff = myGame.buffModule.createBuff("octopus_puddle", null);
            p.addBuff(buff);
        }
        if (hero == Hero.Orc)
        {
            var buff = myGame.buffModule.createBuff("orc_hit_buff", null);
            p.addBuff(buff);
        }
        if (hero == Hero.Wolf)
        {
            // The wolf starts with a full meter. updateHeroValue drains it while wolf_bat is on
            // and refills it otherwise.
            p.setHeroValue(p.heroValueMax);
            var skill = data.getSkillData("wolf_bloodBall_pre");
            // The skill is granted as a scroll item: an item of defaultScrollID whose extra value
            // is the skill's index cast to short. Knight and CatNinja use the same pattern.
            var scrollItem = myGame.itemModule.create(data.defaultScrollID, (short)skill.index);
            p.wear(scrollItem); 

            var buff = myGame.buffModule.createBuff("wolf_baseSpeed");
            p.addBuff(buff);
        }
        if (hero == Hero.Wizard)
        {
            var item = myGame.itemModule.create("equip_wizard_magicRobe");
            p.wear(item);

            // Feeds wizard_stack while the player stands still. updateHeroValue turns two of those
            // stacks into wizard_meditation.
            invoke(charWizardStack, 1, 0.75f);
        }
        if (hero == Hero.Princess)
        {
            invoke(charPrincessStack, 1, 0.75f);

            var buff = myGame.buffModule.createBuff("princess_ability_tenacity");
            p.addBuff(buff);
        }
        if (hero == Hero.Samurai)
        {
            var item = myGame.itemModule.create("equip_samurai_cursedSword");
            p.wear(item);
        }
        if (hero == Hero.Knight)
        {
            var skill = data.getSkillData("knight_monumentCall");
            var scrollItem = myGame.itemModule.create(data.defaultScrollID, (short)skill.index);
            p.wear(scrollItem);
        }
        if (hero == Hero.Assassin)
        {
            invoke(charAssassinStack, 1, 1);

            var buff = myGame.buffModule.createBuff("assassin_ghost");
            p.addBuff(buff);

            // Unlike the other buffs here, this one is created with a third argument of 1.
            // updateHeroValue reads its count to decide when to clear the assassin_spSkill
            // cooldown.
            buff = myGame.buffModule.createBuff("assassin_plus", null, 1);
            p.addBuff(buff);

            // A repeating check. While assassin_spSkill is ready and assassin_plus is missing or
            // has a count of 0, it stacks assassin_count. Otherwise it spends the count as a
            // direct cooldown cut. Example: with 3 stacks and the cooldown running, reduceCDTime
            // gets 3 in value mode and assassin_count is removed.
            invoke(() =>
            {
                int buffAcc1 = p.buffSub.getBuffAcc("assassin_plus");
                int buffAcc2 = p.buffSub.getBuffAcc("assassin_count");
                if (!p.hasBuff("assassin_plus") && !p.cdModule.isInCDTime("assassin_spSkill"))
                {
                    buff = myGame.buffModule.createBuff("assassin_count", null);
                    p.addBuff(buff);
                }
                else if (buffAcc1 >= 0 && buffAcc1 < 1 && !p.cdModule.isInCDTime("assassin_spSkill"))
                {
                    buff = myGame.buffModule.createBuff("assassin_count", null);
                    p.addBuff(buff);
                }
                else if (buffAcc2 >= 0)
                {
                    var data2 = data.getSkillData("assassin_spSkill");
                    p.cdModule.reduceCDTime(data2, buffAcc2, CDReduceMode.value);
                    p.removeBuff("assassin_count");
                }
            }, 1, 1);
        }
        if (hero == Hero.CatNinja)
        {
            var skill = data.getSkillData("catNinja_smokeBomb");
            var scrollItem = myGame.itemModule.create(data.defaultScrollID, (short)skill.index);
            p.wear(scrollItem);
        }
        if (hero == Hero.Engineer)
        {
            // Two timers: one fires engineer_steamStrike, and the other maintains the
            // engineer_isStand stacks every 0.5.
            invoke(characterEngineerSkill, 1, 1);
            invoke(characterEngineerIsStand, 0.5f, 0.5f);
            var buff = myGame.buffModule.createBuff("engineer_steamPlus");
            p.addBuff(buff);

            // The engineer starts empty. updateHeroValue raises the value while the engineer moves
            // and triggers overload at 100.
            p.setHeroValue(0);
        }
    }

    protected override void update()
    {
        base.update();
        // Hero-value logic and bleed timers run only on the server. Clients get no part of them
        // from update.
        if (isServer)
        {
            updateHeroValue();
            charWolfBloodingUpdate();
        }
    }

    public void onUseSkill(UseSkillRequest request)
    {
        if (hero == Hero.Profiteer)
        {
           
        }
        else if (hero == Hero.Octopus)
        {

        }
        else if (hero == Hero.Wizard)
        {
            if (request.skill.attackType == SkillAttackType.BaseSkill)
            {
                var d = data.getSkillData("wizard_spAttack");
                // Each base attack cuts wizard_spAttack's cooldown by 1 in value mode. onHit makes
                // the same cut on a base hit, so a base attack that lands cuts it twice.
                p.cdModule.reduceCDTime(d, 1, CDReduceMode.value);
            }

            if (!myGame.ruleModule.stopDamage)
            {
                // 15% per skill use: MyUtility.random(0, 1f) must come out at or below 0.15. The
                // check is skipped while ruleModule.stopDamage is set.
                float probability = 0.15f;
                if (MyUtility.random(0, 1f) <= probability)
                {
                    var item = myGame.itemModule.create("cheese");
                    p.dropItem(item, 0.5f);
                }
            }
        }
        else if (hero == Hero.Samurai)
        {
            // While the cursed sword is on, every base attack is followed by samurai_slash.
            if (request.skill.attackType == SkillAttackType.BaseSkill && p.hasBuff("samurai_curseSwordOn"))
            {
                var request2 = new UseSkillRequest();
                var skillData = data.getSkillData("samurai_slash");
                request2.skill = skillData;
                request2.dir = request.dir;
                myGame.battleModule.performNextSkill(p, skillData, false, true);
            }
        }
        else if (hero == Hero.Assassin)
        {
            if (request.skill.attackType == SkillAttackType.SpSkill)
            {
                var buff = myGame.buffModule.createBuff("assassin_spSkillHiding");
                p.addBuff(buff);
            }
        }
        else if (hero == Hero.CatNinja)
        {
            if (request.skill.attackType == SkillAttackType.SpSkill)
            {
                var request2 = new UseSkillRequest();
                var skillData = data.getSkillData("common_smokeBomb");
                request2.skill = skillData;
                // Summons common_smokeBomb at the player's current position on every special
                // skill.
                myGame.battleModule.sysSummon(p, request2, p.pos);
            }
        }
        else if (hero == Hero.Wolf)
        {
            if (request.skill.skillName.Equals("wolf_bloodBall_pre"))
            {
                // wolf_bloodBall_titanium is added when the pre skill starts. onEndUseSkill
                // follows that skill with wolf_bloodBall.
                var buff = myGame.buffModule.createBuff("wolf_bloodBall_titanium");
                p.addBuff(buff);
            }
            if (request.skill.attackType == SkillAttackType.BaseSkill)
            {
                // A base attack spends the wolf_getBlood stacks. updateHeroValue sets the main
                // skill level to that count plus one.
                p.removeBuff("wolf_getBlood");
            }
        }
        else if (hero == Hero.Engineer)
        {
            if (request.skill.skillName.Equals("engineer_hit"))
            {
                // engineer_hit discharges the overload: the buff goes and the meter drops to 0, so
                // updateHeroValue switches spSkill back to dataArr[0].
                p.removeBuff("engineer_overload");
                p.setHeroValue(0);
            }
            if (request.skill.skillName.Equals("engineer_spSkill"))
            {
                p.setHeroValue(p.heroValue + 10);
            }
        }
    }

    /// <summary>
    /// Runs once a skill has finished. This is where follow-up skills and cooldown overrides go
    /// that must not fire at the skill's start.
    /// </summary>
    public void onEndUseSkill(UseSkillRequest request)
    {
        if (hero == Hero.Wolf)
        {
            if (request.skill.skillName == "wolf_bloodBall_pre")
            {
                var request2 = new UseSkillRequest();
                var skillData = data.getSkillData("wolf_bloodBall");
                request2.skill = skillData;
                myGame.battleModule.performNextSkill(p, skillData, false, false);
            }
            // Ends bat form when the wolf_bat skill finishes and its buff is already gone.
            if (!p.hasBuff("wolf_bat") && request.skill.skillName == "wolf_bat")
            {
                p.endBat();
            }
        }
        else if (hero == Hero.Wizard)
        {
            if (request.skill.attackType == SkillAttackType.BaseSkill && p.hasBuff("wizard_spAttack"))
            {
                // While wizard_spAttack is active, each base attack's cooldown is replaced by 0.5.
                p.cdModule.setCDTime(request.skill, 0.5f);
            }
            if (request.skill.attackType == SkillAttackType.SpSkill)
            {
                p.scrollCDReset();
            }
        }
        else if (hero == Hero.Samurai)
        {
            if (request.skill.attackType == SkillAttackType.BaseSkill && !p.hasBuff("samurai_curseSwordOn"))
            {
                // The samurai charges 15 per base attack, but only while the sword is off. At 100,
                // updateHeroValue turns the sword on.
                p.setHeroValue(p.heroValue + 15);
            }
        }
        else if (hero == Hero.CatNinja)
        {
            if (request.skill.attackType == SkillAttackType.BaseSkill || request.skill.attackType == SkillAttackType.SpSkill)
            {
                var skillData = data.getSkillData("catNinja_dart");
                // Any base or special skill clears the catNinja_dart cooldown at once.
                p.cdModule.cancelCDTime(skillData);
            }
        }
    }

    /// <summary>
    /// Changes attackInfo.damage in place before the hit resolves. Only the Assassin acts here, and
    /// damage-over-time ticks are ignored.
    /// </summary>
    public void beforeHit(AttackInfo attackInfo, AssetsPoint ap)
    {
        var crt = ap as Creature;
        if (hero == Hero.Assassin && !attackInfo.isDOT)
        {
            if (crt)
            {
                // Vector2.Angle gives an unsigned 0 to 180 degrees. Under 45 means the attack
                // points roughly the same way the target faces, so the attack comes from behind.
                // Example: damage 5 becomes 30.
                float a = Vector2.Angle(attackInfo.attackDir, ap.forward.normalized);
                if (a < 45 && attackInfo.skill.attackType == SkillAttackType.BaseSkill)
                {
                    attackInfo.damage = attackInfo.damage * 6;
                    var buff = myGame.buffModule.createBuff("assassin_backstabDisplay");
                    crt.addBuff(buff);

                    var request = new SoundRequest();
                    request.name = "char_assassin_backstap";
                    request.broadcast = true;
                    p.playSound(request);
                }
            }
            else if (ap && attackInfo.skill.attackType == SkillAttackType.BaseSkill)
            {
                // A target that is an AssetsPoint but not a Creature gets a flat +1 on base
                // attacks instead of the backstab check.
                attackInfo.damage += 1;
            }
        }
    }

    public void beforeHurt(AttackInfo attackInfo)
    {
        if (hero == Hero.Engineer)
        {
            // Checks that skill is not null before reading attackType. Only base attacks from an
            // attacker with engineer_blunt grant engineer_recoverHP.
            if (attackInfo.skill != null && attackInfo.skill.attackType == SkillAttackType.BaseSkill)
            {
                var atker = attackInfo.owner as Creature;
                if (atker && atker.hasBuff("engineer_blunt"))
                {
                    var buff = myGame.buffModule.createBuff("engineer_recoverHP");
                    p.addBuff(buff);
                }
            }
        }
    }

    public void onHurt(float beforeHp, float afterHp)
    {
        if (hero == Hero.Wizard)
        {
            int v = p.heroValue;
            // For the wizard, the hero value is a meter that absorbs damage, and the cast
            // truncates the HP lost. Example: meter 12 and HP 40 to 33 gives 5, which triggers the
            // teleport and a refill. Meter 20 gives 13, which is stored.
            v -= (int)(beforeHp - afterHp);
            if (v < 0)
            {
                v = 0;
            }

            if (v <= 5 && !p.hasBuff("level_AltarShield"))
            {
                // Teleports only if the hit was not lethal. The meter refills to max either way.
                if (afterHp > 0)
                {
                    var request = new UseSkillRequest();
                    var skill = data.getSkillData("wizard_teleport");
                    request.skill = skill;
                    myGame.battleModule.performNextSkill(p, skill, false, false);
                }
                p.setHeroValue(p.heroValueMax);
            }
            else
            {
                p.setHeroValue(v);
            }
        }
        if (hero == Hero.Princess)
        {
            float probability = 0.2f;
            // 20% chance per hurt to enter princess_windHide with the common hide effect and a
            // broadcast stealth sound.
            if (MyUtility.random(0, 1f) <= probability)
            {
                characterEnterHide("princess_windHide", "common_hide_effect");

                var request = new SoundRequest();
                request.name = "char_stealth";
                request.broadcast = true;
                p.playSound(request);
            }
        }
        if (hero == Hero.Samurai)
        {
            // While the sword is off, every hurt adds 5 to the meter.
            if (!p.hasBuff("samurai_curseSwordOn"))
            {
                int v = p.heroValue;
                v += 5;
                if (v < 0)
                {
                    v = 0;
                }
                p.setHeroValue(v);
            }
        }
    }

    public void onHit(AttackInfo attackInfo, Creature crt)
    {
        var skillData = attackInfo.skill;
        // Hits with no skill data trigger no hero effect at all.
        if (skillData == null)
        {
            return;
        }
        if (hero == Hero.Profiteer)
        {
            if (skillData.attackType == SkillAttackType.BaseSkill)
            {
                // Base hits have a 20% chance to make the target drop a coin. profiteer_dash drops
                // 1 coin from non-players and MyUtility.random(3, 5) coins from a Player.
                float probability = 0.2f;
                if (MyUtility.random(0, 1f) <= probability)
                {
                    var item = myGame.itemModule.create("coin");
                    crt.dropItem(item);
                }
            }

            if (skillData.skillName == "profiteer_dash")
            {
                int n = 1;
                if (crt is Player)
                {
                    n = MyUtility.random(3, 5);
                }

                for (int i = 0; i < n; i++)
                {
                    var item = myGame.itemModule.create("coin");
                    crt.dropItem(item);
                }
            }
        }
        if (hero == Hero.Prisoner && skillData.skillName == "prisoner_hit")
        {
            var buff = myGame.buffModule.createBuff("prisoner_dash_plus", null);
            p.addBuff(buff);
        }
        if (hero == Hero.Octopus && skillData.skillName == "octopus_waterBall")
        {
            // Deferred through invoke by 0.1. The call then cuts octopus_waterBall's cooldown
            // using 0.5 in maxPercent mode.
            invoke(() =>
            {
                var skill = data.getSkillData("octopus_waterBall");
                p.cdModule.reduceCDTime(skill, 0.5f, CDReduceMode.maxPercent);
            }, 0.1f);
        }
        if (hero == Hero.Wolf)
        {
            if (skillData.attackType == SkillAttackType.BaseSkill 
                || skillData.skillName == "wolf_bloodBall")
            {
                // Base hits and wolf_bloodBall mark the target. 3 seconds after the latest such
                // hit, charWolfBloodingUpdate summons a blood ball at it.
                charWolfBloodingAdd(crt);
            }
        }
        if (hero == Hero.Wizard)
        {
            if (attackInfo.skill.attackType == SkillAttackType.BaseSkill)
            {
                var skill = data.getSkillData("wizard_spAttack");
                p.cdModule.reduceCDTime(skill, 1, CDReduceMode.value);
            }
        }
        if (hero == Hero.Assassin && !attackInfo.isDOT)
        {
            float a = Vector2.Angle(attackInfo.attackDir, crt.forward.normalized);
            if (a < 45 && attackInfo.skill.attackType == SkillAttackType.BaseSkill)
            {
                attackInfo.damage = attackInfo.damage * 6;
                var buff = myGame.buffModule.createBuff("assassin_backstabDisplay");
                crt.addBuff(buff);
            }
        }
    }

    public void onKill(Creature crt)
    {
        if (hero == Hero.Orc)
        {
            // The parameter is typed Creature, so `crt is Creature` is true for any non-null
            // value. The else branch therefore excludes only null and ShadowAvatar. Player kills
            // give 30/150/3 to Hp/Scroll/MagicNum, and other kills give 5/25/1.
            if (crt is Player)
            {
                var skill = data.getSkillData("orc_upgradeExplosion");
                myGame.battleModule.performNextSkill(p, skill, false, false);

                p.cure(CureType.Hp, 30, true);
                p.cure(CureType.Scroll, 150, true);
                p.cure(CureType.MagicNum, 3, true);
            }
            else if (crt is Creature && !(crt is ShadowAvatar))
            {
                var skill = data.getSkillData("orc_upgradeExplosion");
                myGame.battleModule.performNextSkill(p, skill, false, false);

                p.cure(CureType.Hp, 5, true);
                p.cure(CureType.Scroll, 25, true);
                p.cure(CureType.MagicNum, 1, true);
            }
        }
        if (hero == Hero.Profiteer && crt is Player)
        {
            int n = 1;
            // n is fixed at 1, so a Player kill drops exactly one coin.
            for (int i = 0; i < n; i++)
            {
                var item = myGame.itemModule.create("coin");
                crt.dropItem(item);
            }
        }
        if (hero == Hero.Wolf)
        {
            if (crt is Creature && !(crt is ShadowAvatar))
            {
                var request = new UseSkillRequest();
                var skillData = data.getSkillData("common_bloodBall");
                request.skill = skillData;
                myGame.battleModule.sysSummon(p, request, crt.pos);
            }
        }
        if (hero == Hero.CatNinja)
        {
            var j = crt as Jellyfish;
            // Only Jellyfish of JellyType.Mouse refill the cat ninja, with 8 MagicNum and 200
            // Scroll.
            if (j && j.type == JellyType.Mouse)
            {
                p.cure(CureType.MagicNum, 8, true);
                p.cure(CureType.Scroll, 200, true);
            }
        }
        if (hero == Hero.Princess)
        {
            // Any non-ShadowAvatar kill restores 1 MagicNum.
            if (crt is Creature && !(crt is ShadowAvatar))
            {
                p.cure(CureType.MagicNum, 1, true);
            }
        }
    }

    public void onBlock()
    {
        if (isServer && hero == Hero.Samurai)
        {
            // samurai_blockLimit allows one counter-dash per lifetime of the buff. While present,
            // it also raises the main skill level in updateHeroValue.
            if (!p.hasBuff("samurai_blockLimit"))
            {
                var request = new UseSkillRequest();
                var skill = data.getSkillData("samurai_dash");
                request.skill = skill;
                myGame.battleModule.performNextSkill(p, skill, false, false);

                var buff = myGame.buffModule.createBuff("samurai_blockLimit");
                p.addBuff(buff);
            }
        }
    }

    public void onGetHeroItem(ItemInfo item)
    {
        // Runs on both sides. The server adds n (1) to otherMoney and, for the Profiteer, stacks
        // profiteer_getCoin. The owning client shows the money popup at the player's position.
        if (item.data.kindID == "coin")
        {
            int n = 1;
            if (isServer)
            {
                if (hero == Hero.Profiteer)
                {
                    var effect = myGame.buffModule.createBuff("profiteer_getCoin");
                    p.addBuff(effect);
                }

                p.playerResults.otherMoney += n;
            }

            if (p.isSelf)
            {
                ui.getUI<MoneyPerformUI>().createMoney(n, p.pos);
            }
        }
        if (isServer && item.data.kindID == "wolf_bloodBallItem" && hero == Hero.Wolf)
        {
            // A wolf_bloodBallItem pickup adds 15 to the wolf's meter, on the server only.
            p.setHeroValue(p.heroValue + 15);
        }
    }

    public void onDead()
    {

    }

    /// <summary>
    /// Called every server frame and skipped while dead. Each hero branch polls buffs and cooldowns
    /// to set skill levels, the hero-value add rate and threshold effects.
    /// </summary>
    void updateHeroValue()
    {
        if (p.isDead)
        {
            return;
        }
        if (hero == Hero.Profiteer)
        {
            int val1 = p.buffSub.getBuffAcc("profiteer_getCoin");
            p.setMainSkillLevel(val1);
        }
        else if (hero == Hero.Wolf)
        {
            int val1 = p.buffSub.getBuffAcc("wolf_getBlood");
            // Main skill level is wolf_getBlood stacks plus one, and the special skill level is 1
            // only in bat form. Bat form drains the meter at rate -15 and ends once the meter
            // reaches 0, and otherwise the meter refills at 3.
            int val2 = val1 + 1;
            p.setMainSkillLevel(val2);

            if (!p.hasBuff("wolf_bat"))
            {
                p.setSpSkillLevel(0);
            }
            else
            {
                p.setSpSkillLevel(1);
            }
 
            bool isBat = p.hasBuff("wolf_bat");

            if (isBat)
            {
                p.setHeroValueAddRate(-15);
            }
            else
            {
                p.setHeroValueAddRate(3);
            }
            if (p.heroValue <= 0 && p.hasBuff("wolf_bat"))
            {
                p.removeBuff("wolf_bat");
            }
        }
        else if (hero == Hero.Samurai)
        {
            // Two-state sword: it turns on at 100 or above and off at 0 or below. The main skill
            // level encodes the sword and blockLimit together: off/no limit 0, on/no limit 1,
            // off/limit 2, on/limit 3. The drain is -15 with the sword on and -5 with it off.
            var curseSwordOn = p.hasBuff("samurai_curseSwordOn");
            int v = p.heroValue;
            if (v >= 100)
            {
                if (!curseSwordOn)
                {
                    var buff = myGame.buffModule.createBuff("samurai_curseSwordOn");
                    p.addBuff(buff);

                    curseSwordOn = true;
                }
            }
            else if (v <= 0 && curseSwordOn)
            {
                p.removeBuff("samurai_curseSwordOn");
                curseSwordOn = false;
            }

            int val1 = 0;
            if (curseSwordOn)
            {
                if (!p.hasBuff("samurai_blockLimit"))
                {
                    val1 = 1;
                }
                else
                {
                    val1 = 3;
                }
                p.setHeroValueAddRate(-15);
            }
            else
            {
                if (!p.hasBuff("samurai_blockLimit"))
                {
                    val1 = 0;
                }
                else
                {
                    val1 = 2;
                }
                p.setHeroValueAddRate(-5);
            }
            p.setMainSkillLevel(val1);
        }
        else if (hero == Hero.Princess)
        {
            // Level is princess_stack plus one. Two princess_hideStack stacks schedule
            // charPrincessDoHide and add princess_hideTip, and that tip stops charPrincessStack
            // from adding more hideStack.
            int val1 = p.buffSub.getBuffAcc("princess_stack");
            int val2 = val1 + 1;
            p.setMainSkillLevel(val2);
            if (p.buffSub.getBuffAcc("princess_hideStack") >= 2)
            {
                invoke(charPrincessDoHide, 3, 0);

                var buff = myGame.buffModule.createBuff("princess_hideTip");
                p.addBuff(buff);

                p.removeBuff("princess_hideStack");
            }
        }
        else if (hero == Hero.Orc)
        {
            // orc_reduceCD acts as a one-shot token that clears orc_arrow's cooldown the next
            // frame.
            if (p.hasBuff("orc_reduceCD"))
            {
                var skill = data.getSkillData("orc_arrow");
                p.cdModule.cancelCDTime(skill);

                p.removeBuff("orc_reduceCD");
            }
        }
        else if (hero == Hero.Prisoner)
        {
            if (p.hasBuff("prisoner_dash_plus"))
            {
                // dash_plus is spent only once prisoner_dash is actually cooling down, which turns
                // it into one instant recharge.
                var t = p.cdModule.getCDTime("prisoner_dash");
                if (t != null)
                {
                    var skill = data.getSkillData("prisoner_dash");
                    p.cdModule.cancelCDTime(skill);

                    p.removeBuff("prisoner_dash_plus");
                }
            }
        }
        else if (hero == Hero.Wizard)
        {
            // Two wizard_stack stacks become wizard_meditation. charWizardStack stops stacking
            // while meditation is present.
            if (p.buffSub.getBuffAcc("wizard_stack") >= 2)
            {
                var b = myGame.buffModule.createBuff("wizard_meditation");
                p.addBuff(b);

                p.removeBuff("wizard_stack");
            }

            p.setHeroValueAddRate(5);
        }
        else if (hero == Hero.Knight)
        {
            int n = 0;
            // Counts knightMonumentMinion entities owned by this player across the whole world,
            // capped at 4. Example: 3 minions set level 3.
            foreach (var crt in myGame.world.allEntList)
            {
                var kindID = crt.kindID;
                if (kindID == "knightMonumentMinion")
                {
                    if (crt.owner == p)
                    {
                        n += 1;
                    }
                }
            }

            int val1 = n;
            if (val1 > 4)
            {
                val1 = 4;
            }
            p.setMainSkillLevel(val1);

            if (val1 > 0)
            {
                // Rebuilds kinght_slow when its count differs from the level, creating it with
                // level minus one. With 3 minions, the third argument is 2.
                if (p.buffSub.getBuffAcc("kinght_slow") != val1)
                {
                    p.removeBuff("kinght_slow");

                    var buff = myGame.buffModule.createBuff("kinght_slow", null, val1 - 1);
                    p.addBuff(buff);
                }
            }
        }
        else if (hero == Hero.Assassin)
        {
            // Six assassin_stack stacks schedule charAssassinDoHide and add assassin_hideTip,
            // which halts stacking in charAssassinStack.
            if (p.buffSub.getBuffAcc("assassin_stack") >= 6)
            {
                invoke(charAssassinDoHide, 3, 0);

                var buff = myGame.buffModule.createBuff("assassin_hideTip");
                p.addBuff(buff);

                p.removeBuff("assassin_stack");
            }

            int val1 = p.buffSub.getBuffAcc("assassin_plus");
            if (val1 >= 0)
            {
                var t = p.cdModule.getCDTime("assassin_spSkill");
                // While assassin_plus exists (count 0 or more) and the special skill has more than
                // 0.1 left, the cooldown is cancelled. A count above 0 is then set to 0, and a
                // count of 0 is removed.
                if (t != null && t.time > 0.1f)
                {
                    var skill = data.getSkillData("assassin_spSkill");
                    p.cdModule.cancelCDTime(skill);

                    if (val1 > 0)
                    {
                        p.setBuff("assassin_plus", 0);
                    }
                    else
                    {
                        p.removeBuff("assassin_plus");
                    }
                }
            }
        }
        else if (hero == Hero.CatNinja)
        {
            // The tip buff mirrors whether the dart is off cooldown.
            if (!p.cdModule.isInCDTime("catNinja_dart"))
            {
                if (!p.hasBuff("catNinja_hasDartTip"))
                {
                    var buff = myGame.buffModule.createBuff("catNinja_hasDartTip");
                    p.addBuff(buff);
                }
            }
            else
            {
                p.removeBuff("catNinja_hasDartTip");
            }
        }
        else if (hero == Hero.Engineer)
        {
            if (!p.hasBuff("engineer_overload"))
            {
                // Without overload, the meter rises at 7 while moving and awake and falls at 20
                // when stopped or in engineer_sleep. At 100, overload starts and engineer_hit's
                // cooldown is cleared.
                if (!p.isStopped && !p.hasBuff("engineer_sleep"))
                {
                    p.setHeroValueAddRate(7);
                }
                else
                {
                    p.setHeroValueAddRate(-20);
                }

                int v = p.heroValue;
                if (v >= 100)
                {
                    var buff = myGame.buffModule.createBuff("engineer_overload");
                    p.addBuff(buff);

                    var sd = data.getSkillData("engineer_hit");
                    p.cdModule.cancelCDTime(sd);
                }
            }

            // The special skill swaps between the first and second entry of its group according to
            // overload.
            var g = p.spSkill.group;
            if (!p.hasBuff("engineer_overload"))
            {
                p.spSkill = g.dataArr[0];
            }
            else
            {
                p.spSkill = g.dataArr[1];
            }
        }
    }

    /// <summary>
    /// Returns true only for an Orc without orc_lastHit_buff, after firing the explosion and adding
    /// the lastHit buffs. While that buff stays, later calls return false.
    /// </summary>
    public bool hasLastHp()
    {
        if (hero == Hero.Orc)
        {
            if (!p.hasBuff("orc_lastHit_buff"))
            {
                var skill = data.getSkillData("orc_upgradeExplosion");
                myGame.battleModule.performNextSkill(p, skill, false, false);

                var buff = myGame.buffModule.createBuff("orc_lastHit_buff");
                p.addBuff(buff);

                buff = myGame.buffModule.createBuff("orc_lastHit_titanium");
                p.addBuff(buff);

                return true;
            }
        }

        return false;
    }

    void charPrisonerStack()
    {
        // While the dash is ready and dash_plus is absent, each tick adds a count stack. Once the
        // dash cools down, the stacks are spent as a cut. Example: 4 idle ticks cut the next
        // cooldown by 4 in value mode.
        if (!p.hasBuff("prisoner_dash_plus") && !p.cdModule.isInCDTime("prisoner_dash"))
        {
            var buff = myGame.buffModule.createBuff("prisoner_dash_count");
            p.addBuff(buff);
        }
        else
        {
            int v = p.buffSub.getBuffAcc("prisoner_dash_count");
            if (v >= 0)
            {
                var skill = data.getSkillData("prisoner_dash");
                p.cdModule.reduceCDTime(skill, v, CDReduceMode.value);

                p.removeBuff("prisoner_dash_count");
            }
        }
    }

    void charWizardStack()
    {
        if (p.isDead)
        {
            return;
        }
        // Stacks only while standing still and not already meditating.
        if (p.isStopped)
        {
            if (!p.hasBuff("wizard_meditation"))
            {
                var buff = myGame.buffModule.createBuff("wizard_stack");
                p.addBuff(buff);
            }
        }
    }

    void charPrincessStack()
    {
        if (p.isDead)
        {
            return;
        }
        if (p.isStopped)
        {
            var buff = myGame.buffModule.createBuff("princess_stack");
            p.addBuff(buff);
        }

        // princess_hideStack grows on every tick in which no hide or tip buff is present, whether
        // moving or not.
        if (!p.hasBuff("princess_hideTip") && !p.hasBuff("princess_hide") && !p.hasBuff("princess_windHide"))
        {
            var buff = myGame.buffModule.createBuff("princess_hideStack");
            p.addBuff(buff);
        }
    }

    void charPrincessDoHide()
    {
        if (p.isDead)
        {
            return;
        }
        // After the delay, the princess hides only if the tip is still there and she is standing
        // still. Moving at that moment removes the tip, and stacking starts again.
        if (p.hasBuff("princess_hideTip"))
        {
            if (p.isStopped)
            {
                characterEnterHide("princess_hide", "common_hide_effect");

                var request = new SoundRequest();
                request.name = "char_stealth";
                request.broadcast = true;
                p.playSound(request);
            }
            else
            {
                p.buffSub.removeBuff("princess_hideTip");
            }
        }
    }

    void charAssassinStack()
    {
        if (p.isDead)
        {
            return;
        }
        if (!p.hasBuff("assassin_hideTip") && !p.hasBuff("assassin_hide"))
        {
            var buff = myGame.buffModule.createBuff("assassin_stack");
            p.addBuff(buff);
        }
    }

    void charAssassinDoHide()
    {
        if (p.isDead)
        {
            return;
        }
        // Unlike the princess, the assassin hides whether moving or not, as long as
        // assassin_hideTip remains.
        if (p.hasBuff("assassin_hideTip"))
        {
            characterEnterHide("assassin_hide", "common_hide_effect");

            var request = new SoundRequest();
            request.name = "char_stealth";
            request.broadcast = true;
            p.playSound(request);
        }
    }

    public void characterEngineerSkill()
    {
        if (p.isDead)
        {
            return;
        }
        if (p.hasBuff("engineer_sleep"))
        {
            return;
        }

        // Fires engineer_steamStrike on every tick unless dead or asleep, and restores
        // engineer_steamPlus if it was lost.
        var skill = data.getSkillData("engineer_steamStrike");
        myGame.battleModule.performNextSkill(p, skill, false, false);

        if (!p.hasBuff("engineer_steamPlus"))
        {
            var buff = myGame.buffModule.createBuff("engineer_steamPlus");
            p.addBuff(buff);
        }
    }

    public void characterEngineerIsStand()
    {
        if (p.isDead)
        {
            return;
        }
        if (!p.hasBuff("engineer_sleep"))
        {
            bool isStand = true;
            var buff = p.buffSub.getBuff("engineer_isStand");
            // A stack is added on every check, moving or not, until the count equals accMax - 2.
            // At that point movement removes the buff and standing still adds more.
            if (buff != null && buff.acc == buff.accMax - 2 && !p.isStopped)
            {
                isStand = false;
            }

            if (isStand)
            {
                buff = myGame.buffModule.createBuff("engineer_isStand");
                p.addBuff(buff);
            }
            else
            {
                p.buffSub.removeBuff("engineer_isStand");
            }
        }
    }

    void charWolfBloodingUpdate()
    {
        // Walks backwards so that RemoveAt(i) does not skip the next entry.
        for (int i = wolfBoodingEntList.Count - 1; i >= 0; i--)
        {
            var e = wolfBoodingEntList[i];
            e.time += Time.deltaTime;
            if (e.time >= 3)
            {
                var crt = e.ent as Creature;
                // A target that has died or is not a Creature is dropped without a summon.
                if (crt != null && !crt.isDead)
                {
                    var request = new UseSkillRequest();
                    var skillData = data.getSkillData("common_bloodBall");
                    request.skill = skillData;
                    myGame.battleModule.sysSummon(p, request, crt.pos);
                }

                // Each entry is removed after it fires, so a target needs a new hit to bleed
                // again.
                wolfBoodingEntList.RemoveAt(i);
            }
        }
    }

    void charWolfBloodingAdd(Creature target)
    {
        for (int i = 0; i < wolfBoodingEntList.Count; i++)
        {
            // A repeat hit restarts the timer, so a target hit steadily keeps putting off its
            // blood ball.
            if (wolfBoodingEntList[i].ent == target)
            {
                wolfBoodingEntList[i].time = 0;
                return;
            }
        }
        var e = new EntTimer();
        e.ent = target;
        wolfBoodingEntList.Add(e);
    }

    /// <summary>
    /// Shared by the princess and assassin hides. It adds the named hide buff and summons the named
    /// skill at the player's position.
    /// </summary>
    public void characterEnterHide(string buffName, string skillName)
    {
        var buff = myGame.buffModule.createBuff(buffName);
        p.addBuff(buff);

        var request = new UseSkillRequest();
        var skillData = data.getSkillData(skillName);
        request.skill = skillData;
        myGame.battleModule.sysSummon(p, request, p.pos);
    }
}
