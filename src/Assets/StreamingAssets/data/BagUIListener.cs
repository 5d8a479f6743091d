/*
 * Callbacks for the two equip-slot clicks and for using the item at an index.
 */
using UnityEngine;

public interface BagUIListener
{
	void onLeftEquipSlotClick();
	void onRightEquipSlotClick();
	void useItemInSlot(int index);
}
