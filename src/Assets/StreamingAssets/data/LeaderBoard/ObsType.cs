using UnityEngine;



/// <summary>
/// NoObs is an alias of none. Both equal 0.
/// </summary>
public enum ObsType {none, obstacle, mess, NoObs = none}    // 0 - not an obstacle, 1 - obstacle, 2 - mess
