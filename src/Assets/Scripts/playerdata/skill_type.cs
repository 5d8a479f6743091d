/*
 * Eight skill kinds numbered 0 to 7; Sword, Melee, Normal and active all equal Hit's 0.
 */
using UnityEngine;

public enum SkillType
{
    Hit = 0,
    Dash = 1,
    Block = 2,
    Flash = 3,
    Shoot = 4,
    Summon = 5,
    Thorn = 6,
    AddBuff = 7,
    Sword = Hit,
    Melee = Hit,
    Normal = Hit,
    active = Hit,
}
