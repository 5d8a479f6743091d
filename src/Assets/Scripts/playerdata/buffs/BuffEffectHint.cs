/*
 * None is another name for Null's 0, so a switch cannot list both.
 */
using UnityEngine;

public enum BuffEffectHint
{
    Null,
    FootHint,
    BodyHint,
    ElfFollow,
    None = Null,
}
