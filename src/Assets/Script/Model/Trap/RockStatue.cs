/*
 * Makes a rock that slides one tile when hit. On the server, onHurt turns the attack direction
 * into up, left, down or right, and checks that the target tile is open. Rpc_push then starts a
 * one-second slide on every client. pushLock blocks new pushes until the slide has finished.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;

/// <summary>
/// 受到攻擊可以被推動的巨岩
/// </summary>
public class RockStatue : AssetsPoint {
    public float addSpeed = 1.0f;
    public Action<Vector2> onPushedAct;
    private Vector2 targetPos;
    private Vector2 targetDir;
    private float time;
    private bool pushLock;

    /// <summary>
    /// 同NetworkBehaviour的OnDeserialize及OnSerialize，
    /// 當有gameobject有放在rpc或是cmd的參數上
    /// </summary>
    #region RPC||CMD

    #endregion
    #region override-unity

    // Use this for initialization
    protected override void start()
    {
        base.start();
        targetPos = pos;
    }

    protected override void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp)
    {
        base.onHurt(attackInfo, beforeHp, afterHp);

        if (isServer && !pushLock)
        {
            // Angles under 45 or over 315 push up, 45–135 left, 135–225 down, and the rest right.
            // For example, 100° moves the rock to x−1.
            float angle = MyUtility.v2ToAngle(attackInfo.attackDir);
            Vector2 tilePos = this.pos;
            byte dir = 0;
            if (angle < 45 || angle > 315)
            {
                dir = 0; // 上
                tilePos.y += 1;
            }
            else if (angle < 135)
            {
                dir = 1; // 左
                tilePos.x -= 1;
            }
            else if (angle < 225)
            {
                dir = 2; // 下
                tilePos.y -= 1;
            }
            else
            {
                dir = 3; // 右
                tilePos.x += 1;
            }

            ushort tile = myGame.mapModule.getTile((int)tilePos.x, (int)tilePos.y);
            // The push happens only when the target tile is not wall or lava and has no building
            // or mess.
            if (!Map.isWall(tile) && !Map.isLava(tile) && !myGame.mapModule.hasBuilding((int)tilePos.x, (int)tilePos.y) && !myGame.mapModule.isMess((int)tilePos.x, (int)tilePos.y))
            {
                Rpc_push(dir);
            }
        }
    }

    [ClientRpc]
    private void Rpc_push(byte dir)
    {
        Vector2 Hitdir = Vector2.zero;
        switch (dir)
        {
            case 0: Hitdir.y += 1; break;
            case 1: Hitdir.x -= 1; break;
            case 2: Hitdir.y -= 1; break;
            case 3: Hitdir.x += 1; break;
        }

        targetPos = this.pos + Hitdir;
        time = 1.0f;
        pushLock = true;

        // Only the server tells the map module that this building is moving. It closes the move in
        // doPushed.
        if (isServer)
        {
            myGame.mapModule.beginMoveBuilding(this, (int)Hitdir.x, (int)Hitdir.y, true);
        }
    }

    #endregion

    #region method
    protected override void update()
    {
        base.update();

        doPushed();
    }

    private void doPushed()
    {
        if (time > 0)
        {
            // Moves at one unit per second for one second, so the rock covers the one-tile offset.
            this.pos = Vector2.MoveTowards(this.pos, targetPos, Time.deltaTime);
            time -= Time.deltaTime;
            if (time <= 0 && isServer)
            {
                myGame.mapModule.endMoveBuilding(this);
            }
        }
        else if (pushLock)
        {
            // On the frame after the timer runs out, the lock is released and the position is
            // snapped exactly to the target.
            pushLock = false;
            this.pos = targetPos;
        }
    }
    #endregion
}
