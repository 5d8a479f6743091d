/*
 * Creates one CompassPoint under this panel per entity. Keep the returned point to pass to
 * removePoint, which destroys its object.
 */
using UnityEngine;

// 畫面邊緣指向其他玩家、碎片持有者的指標
public class CompassUI : MyPanel
{
    public CompassPoint pointPrefab;

    public CompassPoint addPoint(Entity ent)
    {
        CompassPoint point = Instantiate(pointPrefab);
        point.setParent(transform);
        point.target = ent;
        return point;
    }

    public void removePoint(CompassPoint point)
    {
        Destroy(point.gameObject);
    }
}
