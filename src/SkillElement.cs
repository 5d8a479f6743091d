/// <summary>
/// MagicElement的舊名稱
/// </summary>
public static class SkillElement
{
    public const MagicElement None = MagicElement.Null;
}
