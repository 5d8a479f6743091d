/// <summary>
/// 回合階段(RuleModule.roundState)的別名
/// </summary>
public static class RoundState
{
    public const int GameStart = RuleModule.ROUND_STATE_BATTLE;
    /// <summary>
    /// GameStart and BATTLE hold the same value, so the two cannot be told apart.
    /// </summary>
    public const int BATTLE = RuleModule.ROUND_STATE_BATTLE;
    /// <summary>
    /// Unlike the int constants, these are State objects; their round value is stored in index.
    /// </summary>
    public static readonly State BattleField = new State(RuleModule.ROUND_STATE_MARKET);//商店(買東西、走向傳送門)
    public static readonly State ChoiceDoor = new State(RuleModule.ROUND_STATE_ROUTE);//選路線的門

    public class State
    {
        public readonly int index;

        public State(int index)
        {
            this.index = index;
        }
    }
}
