/*
 * Toggle button whose sprite name is built from onImg or offImg plus a _disable or _hover suffix.
 * The name is recomputed whenever the on state, enablement or hover changes.
 */
using UnityEngine;

public class SwitchButton : UIBase {
    
	public UISprite sprite;
	public string onImg;
	public string offImg;

	[HideInInspector]
	public bool isOn;
	[HideInInspector]
	public bool isHover;
	[HideInInspector]
	public bool isEnable = true;

	protected override void start ()
	{
		base.start ();
		getEvent (this).onHover = onHover;
	}

	public void setIsOn(bool b) {
		isOn = b;
		refresh ();
	}

	public void setEnable(bool b) {
		isEnable = b;
		refresh ();
	}

    private void onHover(GameObject obj, bool isOver) {
		isHover = isOver;
		refresh ();
	}

	private void refresh() {
		string str = string.Empty;
		if (isOn) {
			str = onImg;
		} else {
			str = offImg;
		}
		// Disabled wins over hover: with onImg x, a disabled button shows x_disable and a hovered
		// enabled one shows x_hover.
		if (!isEnable) {
			str += "_disable";
		} else if (isHover) {
			str += "_hover";
		}
		sprite.spriteName = str;
	}
    
}
