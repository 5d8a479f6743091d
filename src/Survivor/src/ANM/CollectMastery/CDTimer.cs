/*
 * One named cooldown: the remaining time and the length it started at.
 */
using UnityEngine;


public class CDTimer {
	public string name;
	public float time;
	public float timeMax;
}
