/*
 * Six value kinds numbered 0 to 5, with None as the default.
 */
using UnityEngine;

public enum ItemValueType
{
    None,
    Amount,
    NumTime,
    SkillIndex,
    Level,
    Owner,
}
