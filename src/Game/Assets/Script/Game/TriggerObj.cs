/*
 * Makes an entity clickable. When triggerable is set, mouse enter and exit add it to and remove it
 * from MyInput's hover objects, and a release over it calls onTrigger. Enter is ignored while
 * MyInput reports the pointer over a game object, and destruction also removes the hover entry.
 */
using UnityEngine;

public class TriggerObj : Entity
{
    [ShowInInspector("可操作")]
    public bool triggerable; //可操作的物件

    private void OnMouseEnter()
    {
        // Returns before the triggerable check, so no hover entry is added here; the exit handler
        // still removes it.
        if (MyInput.isPointerOverGameObject())
        {
            return;
        }
        if (triggerable)
        {
            MyInput.addHoverObj(this);
            onMouseEnter();
        }
    }

    private void OnMouseExit()
    {
        if (triggerable)
        {
            MyInput.removeHoverObj(this);
            onMouseExit();
        }
    }

    private void OnMouseUpAsButton()
    {
        if (triggerable)
        {
            onTrigger();
        }
    }

    protected virtual void onMouseEnter() { }
    protected virtual void onMouseExit() { }

    protected virtual void onTrigger() { }

    protected override void onDestroy()
    {
        base.onDestroy();
        // Removes any hover entry left over, because OnMouseExit may never fire for a destroyed
        // object.
        if (triggerable)
            MyInput.removeHoverObj(this);
    }
}
