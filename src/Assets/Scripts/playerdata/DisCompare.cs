/*
 * Five comparison operators, from Equal (0) through LessEqual (4).
 */
using UnityEngine;

public enum DisCompare
{
    Equal,
    Greater,
    Less,
    GreaterEqual,
    LessEqual
}
