// AssetsPoint.cure的類型(processCure: 0=hp 1=mp 2=sp)
public static class CureType
{
    /// <summary>
    /// Stored as a byte in AssetsPoint.cure; keep the values in the processCure order above.
    /// </summary>
    public const byte Hp = 0;
    public const byte Scroll = 1;//mp,放卷軸技能用
    public const byte MagicNum = 2;
}
