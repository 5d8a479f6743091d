/// <summary>
/// 儲存器的一格
/// </summary>
public class StorageSlot {
    /// <summary>
    /// Set once from the slot's position in Storage's array.
    /// </summary>
    public byte index;
    public ItemInfo item;

    public StorageSlot(byte index) {
        this.index = index;
    }
}
