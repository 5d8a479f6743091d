/*
 * NULL is 0, so an unset PatrolMode field reads as NULL.
 */
using UnityEngine;

public enum PatrolMode
{
    NULL,
    Horzion,
    Vertical,
    PatrolRange,
    Attatk,
    Stand,
}
