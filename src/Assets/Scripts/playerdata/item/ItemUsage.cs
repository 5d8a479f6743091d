/// <summary>
/// Six usages numbered 0 to 5, with Nothing as the default.
/// </summary>
public enum ItemUsage
{
    Nothing,
    Food,
    AddBuff,
    HeroValue,
    HeroFragment,
    FoodForAddBuff
}
