/*
 * One buff slot made of an icon, a second copy of it used as a fill-based timer, and an optional
 * stack count label. Callers push values through the write-only acc, icon and time properties.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BuffIcon : UIBase {
    public int index;                   // index of global BuffUI
	public int buffIndex;				// index in its parent   
	public UISprite image;              // default icon
	public UISprite image2;             // time icon
	public UILabel accText;
	/// <summary>
	/// How many buffs are stack on a Buff
	/// </summary>
	public int acc {
		set {
			if(accText == null ) {
				return ;
			}
			// A negative stack count clears the label instead of showing a number.
			if( value >= 0 ) {
				accText.text = value + string.Empty;
			}
			else {
				accText.text = string.Empty;
			}
		}
	}
    private List<string> testIconName = new List<string>();
    /// <summary>
    /// Returns false only when the atlas is set and holds no sprite with that name; the name is
    /// recorded before the search, so the atlas search runs on its first call only.
    /// </summary>
    public bool testIcon(string name) {
        if (!testIconName.Contains(name)) {
            testIconName.Add(name);
            if (image.atlas != null) {
                bool result = false;
                foreach (var n in image.atlas.spriteList) {
                    if (n.name == name) {
                        result = true;
                        break;
                    }
                }
                if(!result) {
                    return false;
                }
            }
        }
        return true;
    }
    private string _sprite;
    public string icon
    {
        set
        {
            // Both sprites change together, and only when the name differs from the last one set.
            if (value != _sprite)
            {
                image.spriteName = value;
                image2.spriteName = value;
                _sprite = value;
            }
        }
    }
    public float time
    {
        set
        {
            if(image2 == null)
            {
                return;
            }
            // The value is the fill fraction of the timer sprite.
            image2.fillAmount = value;
        }
    }
}
