/*
 * Store button for one level that shows a 1-based level label, toggles its label, collider and
 * background sprite, and highlights the current level.
 */
using UnityEngine;

public class StoreLevelButton : UIBase
{
	public UILabel label;
	public UISprite bg;
	public BoxCollider box;
	public UIImageButton imagetButton;


	public void setLevel(int i){
		// Levels are zero-based: 0 shows "LV 1".
		label.text="LV "+(i+1);
	}
	public void setEnable(bool b){
		label.enabled=b;
		box.enabled=b;

		// The background takes the image button's normal or disabled sprite name.
		if(b){
			bg.spriteName=imagetButton.normalSprite;
		}else{
			bg.spriteName=imagetButton.disabledSprite;
		}


	}
	/// <summary>
	/// Write-only: yellow marks the current level, white the rest.
	/// </summary>
	public bool isCurrLevel{ set{
			if(value)
				label.color=Color.yellow;
			else
				label.color=Color.white;
		
		}}
}
