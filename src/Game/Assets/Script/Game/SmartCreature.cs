/*
 * Adds move-to-position steering to a creature. moveToPosition only records the target. Each
 * update while alive, thinking() points movingDir at the target until it is within STOP_RANGE, and
 * then stops. Any direct moveToDir or stopMoving call clears the target flag, so manual movement
 * cancels the steering.
 */
using UnityEngine;

public class SmartCreature : Creature
{
    protected const float STOP_RANGE = 0.1f;
    protected const float STOP_ANGLE_RANGE = 5f;
    public bool isMovingToPosition;
    public Vector2 targetPosition;
    protected bool focusBulidding = false;
    protected int patrolPosNow = 0;
    public float rotateSpeed = 1f;

    public SmartCreature() { }
    protected override void update()
    {
        base.update();

        if (!isDead)
        {
            thinking();
        }
    }

    protected virtual void thinking()
    {
        if (isMovingToPosition)
        {
            var mDir = targetPosition - pos;
            if (distance(pos, targetPosition, DisCompare.Greater, STOP_RANGE))
            {
                // movingDir gets the raw offset, not a normalized one.
                movingDir = mDir;
            }
            else
            {
                stopMoving();
            }
        }
    }

    public void moveToPosition(Vector2 pos)
    {
        targetPosition = pos;
        isMovingToPosition = true;
    }

    protected override void moveToDir(Vector2 dir)
    {
        base.moveToDir(dir);
        isMovingToPosition = false;
    }
    protected override void stopMoving()
    {
        base.stopMoving();
        isMovingToPosition = false;
    }

}
