/*
 * Data for one pull: target entity, strength, and a flag to skip the max limit.
 */
using UnityEngine;

public class BlackHoleForce
{
    public Entity target;
    public float force;
    public bool ignoreMax; //是否須忽略MAX值的限制
}
