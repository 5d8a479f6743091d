/*
 * hpFactor and hpPercent both equal hp's 0, so a switch can list only one of them.
 */
using UnityEngine;

public enum RankType
{
    hp,
    killScore,
    bossScore,
    lastRound,
    noob,
    hpFactor = hp,
    hpPercent = hp,
}
