/*
 * Only fields here: the haunted player, a ghost-time flag and an onSetTarget callback.
 */
using System;

// 纏著一個玩家的鬼魂(外觀是那個玩家的英雄),鬼魂時間內越靠近越明顯
public class Ghost : Creature
{
    public Player target;
    public bool isGostTime;
    public Action onSetTarget;
}
