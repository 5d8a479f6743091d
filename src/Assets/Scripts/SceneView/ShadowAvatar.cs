/// <summary>
/// 玩家的影分身(owner是本尊)
/// </summary>
public class ShadowAvatar : Creature {
}
