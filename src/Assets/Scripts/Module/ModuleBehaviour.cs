/*
 * Empty MyMonoObject subclass that adds no members of its own.
 */
using UnityEngine;

public class ModuleBehaviour : MyMonoObject
{   
}
