/// <summary>
/// 荊棘技能(SkillType.Thorn)長出來的召喚物
/// </summary>
public class ThornMinion : Minion
{
}
