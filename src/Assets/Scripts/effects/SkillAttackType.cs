/*
 * ScrollSkill through Angel are 0 to 4, and Skill is another name for ScrollSkill's 0.
 */
using UnityEngine;

public enum SkillAttackType
{
    ScrollSkill,
    BaseSkill,
    SpSkill,
    Null,
    Angel,
    Skill = ScrollSkill,
}
