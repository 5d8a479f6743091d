/*
 * Shows a medal sprite and how many of it were earned.
 */
using UnityEngine;

public class FinalMedalSlot : UIBase
{
    public UISprite sprite;
    public UILabel label;
    public string[] medalSpriteName;

    public void set(DungeonMedal medal,int count)
    {
        // The medal's enum value indexes medalSpriteName; a count of 3 shows x3.
        int medalIndex = (int)medal;
        sprite.spriteName = medalSpriteName[medalIndex];
        label.text = "x" + count;
    }
}
