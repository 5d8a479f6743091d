/// <summary>
/// 使用背包物品的請求
/// </summary>
public class UseItemRequest
{
    public ItemInfo item;
    public byte slotIndex;//背包第幾格
}
