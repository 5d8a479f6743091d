/*
 * Component owned by an Entity; index is its slot in that entity's sub list.
 */
using UnityEngine;

public class SubModule : MyNetMonoObject
{
    public Entity owner;
    public byte index;
}
