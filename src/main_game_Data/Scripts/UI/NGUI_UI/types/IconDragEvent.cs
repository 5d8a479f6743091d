/*
 * Carries a drag's item and source, plus either a target slot or a world-drop flag.
 */
using UnityEngine;

public class IconDragEvent
{
    public ItemInfo item;
    public string sourceSpace;
    public string targetSpace;
    public int sourceIndex;
    public int targetIndex;
    public bool isDropToWorld;
}
