/*
 * Declares BgHero as a UIBase subclass that adds no members.
 */
using UnityEngine;
using UnityEngine.UI;


public class BgHero : UIBase {
}
