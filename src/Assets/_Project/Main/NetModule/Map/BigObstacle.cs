/*
 * Sits still for the first LOCATE_TIME seconds of time, then slides from where it started to
 * targetPos over the rest. It then snaps there, passes the rounded tile coordinates and tile to
 * onDone, and destroys itself. time must be set before Start.
 */
using System;
using UnityEngine;

// 從旁邊的牆滑出來的大障礙物:先停在原地預告,再移到targetPos,完成後由onDone把格子寫進地圖
public class BigObstacle : MonoBehaviour
{
    public const float LOCATE_TIME = 0.5f;//預告時間
    public const float EMERGE_TIME = 1f;//冒出(移動)時間

    public Vector2 targetPos;
    public float time;//剩餘時間
    public ushort tile;
    public Action<int, int, ushort> onDone;

    Vector2 startPos;
    float moveTime;

    void Start()
    {
        startPos = transform.position;
        // A time of 1.5 gives moveTime 1: half a second still, then one second of motion.
        moveTime = time - LOCATE_TIME;
    }

    void Update()
    {
        time -= Time.deltaTime;
        if (time <= 0)
        {
            transform.position = targetPos;
            if (onDone != null)
            {
                onDone(Mathf.RoundToInt(targetPos.x), Mathf.RoundToInt(targetPos.y), tile);
            }
            Destroy(gameObject);
        }
        else if (time < moveTime)
        {
            transform.position = Vector2.Lerp(targetPos, startPos, time / moveTime);
        }
    }
}
