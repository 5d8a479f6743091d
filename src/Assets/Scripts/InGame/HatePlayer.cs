using UnityEngine;


/// <summary>
/// 仇恨值 對象
/// </summary>
public class HatePlayer
{
    /// <summary>
    /// 玩家實體
    /// </summary>
    public Player player;

    /// <summary>
    /// 仇恨值
    /// </summary>
    public float hateValue = 0;
    
}
