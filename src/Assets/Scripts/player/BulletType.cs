/*
 * Three bullet kinds, with normal (0) as the default value.
 */
using UnityEngine;

public enum BulletType
{
    normal,
    bomb,
    tornado
}
