/*
 * Spawn rule for one kind: area, timing and slot count that EntityBornModule uses to respawn
 * entities.
 */
using UnityEngine;

public class EntityBornInfo
{
    public Rect area;
    public string kindID;
    public float freq;
    public int maxCount;
    public int initCount;

    public System.Func<ItemInfo[]> getItemInfos;

    public Entity[] entArr;

    public float time;
    
    public bool moveInArea;
    public bool onGrid;
    public bool dodgeMess;
}
