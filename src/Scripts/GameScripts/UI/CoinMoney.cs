/*
 * Shows an amount next to a coin sprite and centres the pair by their combined width.
 */
using UnityEngine;

public class CoinMoney : UIBase
{
	public UILabel label;
	public UISprite sprite;
	
	public void setMoney(int money)
	{
		label.text = money + string.Empty;
		
		float length = UIUtility.getLabelSize(label).x;
		length += sprite.transform.localScale.x;
		length += 6f;
		
		var newP = label.transform.localPosition;
		// Width is label plus sprite plus 6, so 40 and 20 give 66, placing the label at -31 and
		// the sprite at 35.
		newP.x = -length/2 + 2;
		label.transform.localPosition = newP;
		
		newP = sprite.transform.localPosition;
		newP.x = length/2 + 2;
		sprite.transform.localPosition = newP;
		
		NGUITools.MakePixelPerfect(transform);
	}
}
