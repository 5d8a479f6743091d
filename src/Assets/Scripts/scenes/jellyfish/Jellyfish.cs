/*
 * Neutral creature that the owning peer sends to a random point in moveArea every WANDER_TIME
 * seconds. When a player kills it, it passes awardMoneyByKill to onAwardAct if both are set.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

// 果凍/老鼠:在moveArea裡閒晃的中立生物,被殺給錢或Buff(Player.onKill),之後復活
public class Jellyfish : SmartCreature
{
    const float WANDER_TIME = 2f;//每幾秒換一個目的地

    [SyncVar]
    public Rect moveArea;
    public JellyType type;
    public int awardMoneyByKill;
    public string awardBuff;
    public Action<int> onAwardAct;

    float wanderTimer;

    public Rect NetworkmoveArea { get { return moveArea; } set { moveArea = value; } }

    protected override void start()
    {
        base.start();
        if (moveArea.width <= 0)
        {
            // Uses a 4 by 4 square centred on the spawn: spawn (10, 5) gives x from 8 to 12 and y
            // from 3 to 7.
            moveArea = new Rect(pos.x - 2, pos.y - 2, 4, 4);//沒給範圍就在出生點附近
        }
    }

    protected override void thinking()
    {
        base.thinking();
        if (!isMine)
        {
            return;
        }
        // The timer starts at 0, so the first thinking call already picks a target.
        wanderTimer -= Time.deltaTime;
        if (wanderTimer <= 0)
        {
            wanderTimer = WANDER_TIME;
            moveToPosition(new Vector2(MyUtility.random(moveArea.xMin, moveArea.xMax), MyUtility.random(moveArea.yMin, moveArea.yMax)));
        }
    }

    protected override void onDead()
    {
        base.onDead();
        if (awardMoneyByKill > 0 && lastAttacker is Player && onAwardAct != null)
        {
            onAwardAct(awardMoneyByKill);
        }
    }
}
