/*
 * Twelve heroes: Prisoner is 0 and the rest count up, so Engineer is 11.
 */
using UnityEngine;
using LitJson;

public enum Hero
{
    Prisoner = 0,
	Orc,
	Profiteer,
    Octopus,
    Samurai,
    Princess,
    Wolf,
    Assassin,
    CatNinja,
    Wizard,
	Knight,
	Engineer
}
