/// <summary>
/// Routes the results of icon drag-and-drop to the local player's slot swaps. start sets onDrag as
/// the dragger's callback, and onGameEnd stops any drag in progress. onDrag ignores events while
/// the player is dead or when either space is null or empty. It does nothing for drops into the
/// world or moves across spaces. For moves within one space it swaps slots: bag indices pass
/// through unchanged, while scroll and equip indices are first mapped by EquipBody.getSlotIndex for
/// their part.
/// </summary>
public class IconDragModule : NetModuleBase
{
    public IconDragModule()
    {

    }

    protected override void start()
    {
        base.start();

        if (this.ui.iconDragger != null)
        {
            this.ui.iconDragger.onDragAct = this.onDrag;
        }
    }

    protected override void onGameEnd()
    {
        base.onGameEnd();
        if (this.ui.iconDragger != null)
        {
            this.ui.iconDragger.stopDrag();
        }
    }

    public void onDrag(IconDragEvent e)
    {
        if (myGame.player.isDead)
        {
            return;
        }
        if (string.IsNullOrEmpty(e.sourceSpace) || string.IsNullOrEmpty(e.targetSpace))
        {
            return;
        }
        if (e.isDropToWorld)
        {
        }
        else if (e.sourceSpace == e.targetSpace)
        {
            var space = e.sourceSpace;
            if (space == DragSpace.BAG)
            {
                myGame.player.switchSlot(space, e.sourceIndex, e.targetIndex);
            }
            else if (space == DragSpace.SCROLL)
            {
                int v1 = EquipBody.getSlotIndex(EquipPart.Scroll, e.sourceIndex);
                int v2 = EquipBody.getSlotIndex(EquipPart.Scroll, e.targetIndex);
                myGame.player.switchSlot(space, v1, v2);
            }
            else if (space == DragSpace.EQUIP)
            {
                int v1 = EquipBody.getSlotIndex(EquipPart.Equip, e.sourceIndex);
                int v2 = EquipBody.getSlotIndex(EquipPart.Equip, e.targetIndex);
                myGame.player.switchSlot(space, v1, v2);
            }
        }
    }
}
