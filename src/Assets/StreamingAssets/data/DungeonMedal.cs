/*
 * Fourteen medals numbered 0 to 13, with escaper as the default.
 */
using UnityEngine;
using LitJson;


public enum DungeonMedal{
	escaper,
	veteran,
	kingOfBattle,
	soysauce,
	killStealer,
	volunteer,
	dragonKiller,
	richMan,
	glutton,
	berserker,
	dieInAccident,
	lastLeg,
	complex,
	allDead,
}
