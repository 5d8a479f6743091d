/*
 * Tracks a single item icon drag. beginDrag records the source and shows the icon, and update
 * keeps the icon under the mouse. endDrag fills in the target and passes the event to onDragAct,
 * then stopDrag hides the icon and drops the event.
 */
using UnityEngine;
using System;

using UnityEngine.UI;

public class IconDragger
{
    public UnityEngine.UI.Image dragIcon;
    public Action<IconDragEvent> onDragAct;
    private IconDragEvent dragEvent;
    private bool isDragging;


    public void update()
    {
        if (this.isDragging)
        {
            this.dragIcon.rectTransform.position = Input.mousePosition;
        }
    }

    public void beginDrag(ItemInfo item, string sourceSpace, int sourceIndex = 0)
    {
        this.dragEvent = new IconDragEvent();
        this.dragEvent.item = item;
        this.dragEvent.sourceSpace = sourceSpace;
        this.dragEvent.sourceIndex = sourceIndex;
        this.dragIcon.enabled = true;
        this.isDragging = true;
        this.dragIcon.rectTransform.position = Input.mousePosition;
    }

    public void stopDrag()
    {
        this.dragEvent = null;
        this.dragIcon.enabled = false;
        this.isDragging = false;
    }

    public void endDrag(string targetSpace = null, int targetIndex = 0)
    {
        if (this.dragEvent == null)
        {
            return;
        }
        // Dropping back onto the source slot cancels the drag without calling onDragAct.
        if (dragEvent.sourceSpace == targetSpace && dragEvent.sourceIndex == targetIndex)
        {
            this.stopDrag();
            return;
        }
        // A null targetSpace means the drop landed outside any slot, so the event is flagged as a
        // drop into the world.
        if (targetSpace != null)
        {
            this.dragEvent.targetSpace = targetSpace;
            this.dragEvent.targetIndex = targetIndex;
        }
        else
        {
            this.dragEvent.isDropToWorld = true;
        }
        if (this.onDragAct != null)
        {
            this.onDragAct(this.dragEvent);
        }
        this.stopDrag();
    }
}
