/// <summary>
/// Slot-area keys compared against drag events' source and target spaces.
/// </summary>
internal class DragSpace
{
    public const string BAG = "bag";
    public const string STORAGE = "storage";

    public const string SCROLL = "scroll";
    public const string EQUIP = "equip";
}
