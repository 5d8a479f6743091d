/*
 * Empty UIBase subclass with no members of its own.
 */
using UnityEngine;

public class EquipUI : UIBase {
}
