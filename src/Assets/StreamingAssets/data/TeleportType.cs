/*
 * Two teleport kinds: cycle is 0 and p2p_oneway is 1.
 */
using UnityEngine;

public enum TeleportType
{
    cycle,
    p2p_oneway,
}
