/*
 * Null is 0, so an unset MagicElement field reads as Null.
 */
using UnityEngine;

public enum MagicElement
{
    Null,
    Fire,
    Ice,
    Wind,
    Lightning,
    Dark,
    White
}
