/*
 * none is 0, so an unset RevivalPos field reads as none.
 */
using UnityEngine;

public enum RevivalPos
{
    none,
    random,
    startPoint,
}
