/*
 * Three cost kinds, mp, hp and sp, numbered 0 to 2.
 */
using UnityEngine;

public enum SkillCostType
{
    mp,
    hp,
    sp,
}
