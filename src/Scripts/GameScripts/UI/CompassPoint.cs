/*
 * Places a marker pointing toward a world target. The target's screen offset from the centre is
 * clamped to a rectangle inset by margin, then pulled 80 units back toward the centre along its
 * own direction, and the pointer is rotated to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompassPoint : UIBase
{
	public GameObject pointer;
	public IPosGetter target;
	readonly Vector2 margin = new Vector2(20f, 5f);
    public bool isVisible = false;
    public bool isInRange = false;

    public Image[] imgArr;

    protected override void update()
    {
        base.update();
        if (target == null)
        {
            return;
        }

        Vector3 v = target.pos;
        Vector2 compassPosition = Camera.main.WorldToScreenPoint(v);
        Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
        Vector2 bounds = center - margin;
        Vector2 dir = compassPosition - center;
        dir.y = dir.y - (dir.y - center.y) * 80f / Screen.height;

        if (Mathf.Abs(dir.x) > bounds.x || Mathf.Abs(dir.y) > bounds.y)
        {
            // Keeps the later division by the vertical offset from dividing by zero when the
            // target is level with the centre.
            if (dir.y == 0)
            {
                dir.y = 0.001f;
            }
            float scale = Vector2.Dot(dir, Vector2.up);
            if (dir.y < 0)
            {
                scale = -scale;
            }
            // Scaling by the absolute vertical offset puts the point on the top or bottom edge; if
            // that overshoots sideways it is rescaled onto the side edge. On a 1920x1080 screen,
            // dir (2000, 1000) becomes (1070, 535) and then (940, 470).
            dir = dir / scale * bounds.y;
            if (dir.x < 0 && -dir.x > bounds.x || dir.x > 0 && dir.x > bounds.x)
            {
                scale = Vector2.Dot(dir, Vector2.right);
                if (dir.x < 0)
                {
                    scale = -scale;
                }
                dir = dir / scale * bounds.x;
            }
        }

        float rotation = Vector2.Angle(Vector2.up, dir);
        // The angle is measured from straight up; negating it for targets on the right turns the z
        // rotation clockwise.
        if (dir.x > 0)
        {
            rotation = -rotation;
        }

        Vector2 v3 = Quaternion.Euler(0, 0, rotation) * Vector2.up;

        transform.localPosition = center + dir - v3 * 80;

        if (pointer)
        {
            pointer.transform.rotation = Quaternion.AngleAxis(rotation, new Vector3(0, 0, 1));
        }
    }
}
