/// <summary>
/// 技能從哪一格施放(UseSkillRequest.skillPos)
/// </summary>
public static class SkillPos
{
    /// <summary>
    /// Byte slot numbers from 0 to 2, one per casting source.
    /// </summary>
    public const byte MainSkill = 0;
    public const byte SpSkill = 1;
    public const byte Scroll = 2;
}
