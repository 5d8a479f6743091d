/*
 * none is 5, not 0, so an unset NoSkillReason field reads as noCost.
 */
using UnityEngine;

public enum NoSkillReason
{
    noCost,
    silence,
    blunt,
    cantAct,
    noBullet,
    none,
    acting,
    interrupt,
    inCD,
    inCDReady,
}
