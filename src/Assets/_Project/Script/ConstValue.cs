/*
 * Byte codes naming the HP, MP and SP value kinds.
 */
using UnityEngine;


public class ValueType {
    public const byte HP = 0;
    public const byte MP = 1;
    public const byte SP = 2;
}
