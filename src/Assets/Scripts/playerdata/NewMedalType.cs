/// <summary>
/// Five reward kinds numbered 0 to 4, with medal as the default.
/// </summary>
public enum NewMedalType
{
    medal,
    item,
    heroMap,
    heroSkin,
    emotion,
}
