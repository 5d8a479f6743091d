/// <summary>
/// 商店的分頁(機器人購買用)
/// </summary>
public static class StoreIndex
{
    /// <summary>
    /// Consecutive tab numbers from 0 to 3.
    /// </summary>
    public const int Item = 0;
    public const int Food = 1;
    public const int Scroll = 2;
    public const int Equip = 3;
}
