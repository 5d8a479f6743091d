using UnityEngine;
using Selletro;

public class ResultsEquipSlot : UIBase
{
    public UISprite sprite;
    public UILabel label;
}
