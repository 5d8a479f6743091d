/*
 * Drives the look and animation of a Creature. In start it hooks the skill, item, hurt and death
 * callbacks and finds an optional IndexNumber child. Each frame it picks a tint from the first
 * matching buff and mirrors freeze and stature changes into the CharacterAnimAdapter. While the
 * creature may move, it also updates facing, the move flag and animation speed, and it passes the
 * faded alpha to following elves. charAnim is never assigned here; subclasses set it.
 */
using UnityEngine;

public class CreatureView : AssetsPointView {

    private Creature crt;

    protected CharacterAnimAdapter charAnim;

    /// <summary>
    /// Last freeze state seen by update, so speed is forced to 0 or 1 only on the frame the state
    /// flips.
    /// </summary>
    private bool prevIsFreez = false;

    private GameObject indexNumber;

    protected override void start()
    {
        base.start();

        this.crt = target as Creature;

        crt.onUseSkill = onUseSkill;
        crt.onUseItem = onUseItem;
        crt.onHurtAct += onHurt;
        crt.onDeadAct += onDead;
        crt.onPerfomHurt += onPerfomHurt;

        var indexTrans = transform.Find("IndexNumber");

        if (indexTrans)
        {
            indexNumber = indexTrans.gameObject;
        }
    }

    private bool prevIsMoving;
    /// <summary>
    /// Starts at 1, so setSize is first called only when the stature differs from normal size.
    /// </summary>
    private float lastStatureSize = 1;
    protected override void update()
    {
        base.update();

        if (crt.isDead)
        {
            stateColor = new Color(0.35f, 0.35f, 0.35f);
        }
        else
        {
            // Buffs are checked in a fixed priority order and only the first match tints the
            // creature; e.g. a creature both burning and stunned shows the burn colour.
            if (crt.hasBuff("samurai_curseSwordOn"))
            {
                stateColor = new Color(1, 0.39f, 1);
            }
            else
            if (crt.hasBuff("common_freeze") || crt.hasBuff("common_freeze_Boss"))
            {
                stateColor = new Color(0.6f, 0.8f, 1f);
            }
            else if (crt.hasBuff("common_blunt"))
            {
                stateColor = new Color(1f, 0.9f, 0.39f);
            }
            else if (crt.hasBuff("common_frost"))
            {
                stateColor = new Color(0.6f, 1f, 1f);;
            }
            else if (crt.hasBuff("common_burn"))
            {
                stateColor = new Color(1f, 0.8f, 0.5f);
            }
            else if (crt.hasBuff("common_stun"))
            {
                stateColor = new Color(0.07f, 0.37f, 0);
            }
            else if (crt.hasBuff("octopus_poisonWater"))
            {
                stateColor = new Color(0.22f, 0.77f, 0);
            }
            else
            {
                stateColor = Color.white;
            }
        }

        // A dead creature doesn't animate movement, except a dead Player that is a ghost.
        bool canMove = !crt.isDead;

        if (crt.isDead && crt is Player)
        {
            Player player = crt as Player;
            canMove = player.isGhost;
        }

        if (prevIsFreez != crt.buffSub.isFreeze)
        {
            if (crt.buffSub.isFreeze)
            {
                if (charAnim != null)
                {
                    charAnim.setSpeed(0);
                }
            }
            else
            {
                if (charAnim != null)
                {
                    charAnim.setSpeed(1);
                }
            }

            prevIsFreez = crt.buffSub.isFreeze;
        }

        if (lastStatureSize != crt.buffSub.statureSize)
        {
            if (charAnim != null)
            {
                float size = crt.buffSub.statureSize;
                charAnim.setSize(size);
            }

            lastStatureSize = crt.buffSub.statureSize;
        }

        if (canMove)
        {
            if (charAnim != null)
            {
                // While frozen, facing and the move flag are left alone, so the speed of 0 set
                // above holds.
                if (crt.buffSub.isFreeze == false)
                {
                    if (crt.isActing == false)
                    {
                        charAnim.setDir(crt.forward);
                    }

                    // Moving plays b_move at the buff speed multiplier. Standing resets speed to 1
                    // only when no action is playing, so an action in progress keeps the speed it
                    // was given.
                    if (crt.isStopped == false && crt.canMove() == true)
                    {
                        charAnim.setBool("b_move", true);

                        if (crt.buffSub != null)
                        {
                            charAnim.setSpeed(crt.buffSub.speedMagni);
                        }
                    }
                    else
                    {
                        charAnim.setBool("b_move", false);

                        if (crt.isActing == false)
                        {
                            charAnim.setSpeed(1);
                        }
                    }
                }
            }
        }

        if (indexNumber)
        {
            indexNumber.SetActive(crt.isVisible);
        }

        // Elf followers take this view's combined alpha so they fade with the creature; null
        // entries are skipped.
        if (crt.buffSub != null)
        {
            foreach (var item in crt.buffSub.elfFollowList)
            {
                if (item == null)
                {
                    continue;
                }

                item.setAlpha(finalAlpha);
            }
        }
    }

    protected override void onGUI()
    {
        base.onGUI();
    }

    private void onUseItem(UseItemRequest request)
    {
        ItemData d = request.item.data as ItemData;
        if (d != null)
        {
            charAnim.setTrigger("t_cast");
            charAnim.setActTime(d.actTimeArr, 2);
        }
    }

    /// <summary>
    /// Dash skills play t_cast for the Angel attack type, nothing for Null and t_sp otherwise.
    /// Other skills go by slot: 0 gives t_attack, 1 gives t_sp and 2 gives t_cast with different
    /// setActTime arguments. Any other slot plays nothing.
    /// </summary>
    private void onUseSkill(UseSkillRequest request)
    {
        SkillData skillData = request.skill;
        if(skillData != null)
        {
            if (skillData.type == SkillType.Dash)
            {
                charAnim.setDir(crt.forward);
                if (skillData.attackType == SkillAttackType.Angel)
                {
                    charAnim.setTrigger("t_cast");
                }
                else if (skillData.attackType == SkillAttackType.Null)
                {
                    return;
                }
                else
                {
                    charAnim.setTrigger("t_sp");
                }

                charAnim.setActTime(request.skill.actTimeArr, 3);
            }
            else if (request.skillPos == 0)
            {
                charAnim.setDir(crt.forward);
                charAnim.setTrigger("t_attack");
                charAnim.setActTime(request.skill.actTimeArr, 3);
            }
            else if (request.skillPos == 1)
            {
                charAnim.setDir(crt.forward);
                charAnim.setTrigger("t_sp");
                charAnim.setActTime(request.skill.actTimeArr, 3);
            }
            else if (request.skillPos == 2)
            {
                charAnim.setDir(crt.forward);
                charAnim.setTrigger("t_cast");
                charAnim.setActTime(request.skill.actTimeArr, 2, true);
            }
        }
    }

    private void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp)
    {
    }

    /// <summary>
    /// Turns the creature to face back along the attack direction unless it ignores hurt direction
    /// or is mid-action, then raises b_hurt and schedules endHurt after the hit's hurtTime.
    /// </summary>
    private void onPerfomHurt(AttackInfo attackInfo)
    {
        if (crt.isDead == false)
        {
            if (charAnim)
            {
                if (crt.ignoreHurtDir == false && !crt.isActing)
                {
                    charAnim.setDir(-attackInfo.attackDir);
                }
                charAnim.setBool("b_hurt", true);
                charAnim.setTrigger("t_hurt");
                invoke(endHurt, attackInfo.hurtTime);
            }
        }
    }

    /// <summary>
    /// Leaves b_hurt alone on a dead creature; onDead clears it itself.
    /// </summary>
    private void endHurt()
    {
        if (crt.isDead == false)
        {
            charAnim.setBool("b_hurt", false);
        }
    }

    private void onDead()
    {
        if (charAnim)
        {
            // A Boss flagged isDontTriggerDeadEvent keeps its current animation. Every other
            // creature resets speed to 1, clears b_hurt and fires t_dead through repeatTrigger.
            Boss boss = target as Boss;
            if (boss)
            {
                if (boss.isDontTriggerDeadEvent == false)
                {
                    charAnim.setSpeed(1);
                    charAnim.setBool("b_hurt", false);
                    charAnim.repeatTrigger("t_dead", 0.1f, 5);
                }
            }
            else
            {
                charAnim.setSpeed(1);
                charAnim.setBool("b_hurt", false);
                charAnim.repeatTrigger("t_dead", 0.1f, 5);
            }
        }
    }

    /// <summary>
    /// Shows the award as gold '+' text above the creature.
    /// </summary>
    protected void onAward(int award)
    {
        Color color = new Color(0.88f, 0.78f, 0);

        createAwardText(color, "+", award, true);
    }

    protected void createAwardText(Color color, string sign, float value, bool isAlpha = false)
    {
        // Floors the value, so 12.7 shows as 12. The text is spawned one unit above the point's
        // position and registered with MyWorld.
        value = Mathf.FloorToInt(value);

        var pos = (Vector3)ap.pos;
        pos.y += 1;
        var text = GameObject.Instantiate(data.awardText);
        MyWorld.add(text);
        text.transform.position = pos;
        text.setColor(color);
        text.setValue(sign, value);
    }
}
