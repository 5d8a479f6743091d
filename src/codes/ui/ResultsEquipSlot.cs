/*
 * Holds a sprite and a label reference; no behaviour of its own.
 */
using UnityEngine;

public class ResultsEquipSlot : UIBase
{
    public UISprite sprite;
    public UILabel label;
}
