/// <summary>
/// One equipment slot: its part, its index within that part, and the item worn there.
/// </summary>
public class EquipSlot
{
    public EquipPart type;
    public int index;
    public ItemInfo item;
}
