// 一個物品:種類+數值(數量、等級或技能索引,看valueType)
public class ItemInfo
{
    /// <summary>
    /// Received copies are new objects, so test isNull rather than comparing with this instance.
    /// </summary>
    public static readonly ItemInfo NULL = new ItemInfo { isNull = true };//rpc不能傳null,用它代替

    public string kindID;
    public short value;
    public bool isNull;

    public UsageData data
    {
        get { return isNull ? null : Database.instance.getEntityData<UsageData>(kindID); }
    }

    public ItemValueType valueType
    {
        // Only for non-null items: data is null otherwise, and reading this throws.
        get { return data.valueType; }
    }

    public ItemInfo clone()
    {
        return (ItemInfo)MemberwiseClone();
    }
}
