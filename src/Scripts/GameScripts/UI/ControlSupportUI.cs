/*
 * Places a marker on the line from the player's floor point to a target player on screen, rotated
 * to point toward the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlSupportUI : UIBase
{
    public GameObject pointer;
    public Player target;
    readonly Vector2 margin = new Vector2(20f, 5f);
    public bool isVisible = false;
    public bool isInRange = false;

    public Image[] imgArr;

    protected override void update()
    {
        base.update();
        if(target == null)
        {
            return;
        }
        if(myGame.player == null)
        {
            return;
        }

        Vector3 v = target.pos;
        Vector2 compassPosition = Camera.main.WorldToScreenPoint(v);

        Vector3 v2 = myGame.world.raycastFloor();
        Vector2 playerPosition = Camera.main.WorldToScreenPoint(v2);
        Vector2 dir = compassPosition - playerPosition;
        // Raises the target point by 30 pixels before the direction and angle are computed.
        dir.y = dir.y - -30f;
        float rotation = Vector2.Angle(Vector2.up, dir);
        if (dir.x > 0)
        {
            rotation = -rotation;
        }

        Vector2 v3 = Quaternion.Euler(0, 0, rotation) * Vector2.up;

        // playerPosition plus dir is the raised target point, so the marker sits 125 units short
        // of it along the line from the player point.
        transform.localPosition = playerPosition + dir - v3 * 125;

        if (pointer)
        {
            pointer.transform.rotation = Quaternion.AngleAxis(rotation, new Vector3(0, 0, 1));
        }

    }
}
