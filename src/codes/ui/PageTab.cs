/*
 * Tab whose background sprite switches between normalImage and selectImage through the write-only
 * isSelected property.
 */
using UnityEngine;

public class PageTab : UIBase
{
    public string normalImage;
    public string selectImage;
    public UILabel label;
    [HideInInspector]
    public int index;

    public bool isSelected
    {
        set{
            bg.spriteName = value ? selectImage : normalImage;
        }
    }

    public UISprite bg;
}
