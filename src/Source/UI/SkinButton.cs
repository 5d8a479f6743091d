/*
 * Skin choice button: other code sets isSelected and calls setEnable. lateUpdate shows the
 * highlight sprite only when isSelected changes, and setEnable turns the collider, and so clicks,
 * on or off.
 */
using UnityEngine;

public class SkinButton : UIBase
{
    public UISprite sprite;
    public UISprite selected;
    public BoxCollider box;

    public bool isSelected;
    bool lastSelected;

    protected override void start()
    {
        base.start();

        selected.enabled = false;
    }

    protected override void lateUpdate()
    {
        base.lateUpdate();

        if (lastSelected != isSelected)
        {
            selected.enabled = isSelected;
            lastSelected = isSelected;
        }
    }

    public void setEnable(bool b)
    {
        box.enabled = b;
    }
}
