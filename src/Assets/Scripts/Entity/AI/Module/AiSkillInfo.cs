/// <summary>
/// Range and targeting data derived from a skill for AI decisions.
/// </summary>
public class AiSkillInfo
{
    public SkillData skill;
    public float dashDis;
    public float range;
    public bool isForSelf;
    public bool isSummonAttack;
}
