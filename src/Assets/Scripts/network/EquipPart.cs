/*
 * Equip is 0 and so is the default value, while None is 2 rather than 0.
 */
using UnityEngine;
using LitJson;
using UnityEngine.Networking;

public enum EquipPart{
	Equip,
	Scroll,
	None,
}
