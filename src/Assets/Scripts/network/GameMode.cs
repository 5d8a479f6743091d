/*
 * Four modes with explicit values 0 to 3, so casts from stored integers map directly.
 */
using UnityEngine;

public enum GameMode{
	normal = 0,
	tutor = 1,
	tutorSoloRobot = 2,
	single = 3,
}
