/*
 * Four casting modes, Self through Target, numbered 0 to 3.
 */
using UnityEngine;

public enum CastWay
{
    Self, Pos, Dir, Target
}
