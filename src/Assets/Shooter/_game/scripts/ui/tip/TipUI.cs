/*
 * Tooltip panel that shows a label on a background scaled to fit the text.
 */
using UnityEngine;

public class TipUI : MyPanel
{
	public UILabel label;
    public UISprite background;

    public GameObject targetObj;

    public void showAndSetText(string str) {
		// showNow runs before the text is set, and the panel is made pixel perfect afterwards.
		showNow ();
		text = str;
		NGUITools.MakePixelPerfect (transform);
	}

	public string text {
		set {
			// An empty value shows the literal buffTip. Both branches scale the background to the
			// label bounds times the label scale, plus 16: a 100 by 20 label at scale 1 gives 116
			// by 36.
			if (string.IsNullOrEmpty (value)) {
				label.text = "buffTip";
				var new1 = NGUIMath.CalculateRelativeWidgetBounds (label.transform);
				var new1Scale = background.transform.localScale;
				new1Scale.x = new1.size.x * label.transform.localScale.x + 16;
				new1Scale.y = new1.size.y * label.transform.localScale.y + 16;
				background.transform.localScale = new1Scale;
				panel.alpha = 1;
			} else {
				label.text = value;
				var new1 = NGUIMath.CalculateRelativeWidgetBounds (label.transform);
				var new1Scale = background.transform.localScale;
				new1Scale.x = new1.size.x * label.transform.localScale.x + 16;
				new1Scale.y = new1.size.y * label.transform.localScale.y + 16;
				background.transform.localScale = new1Scale;
				panel.alpha = 1;
			}
		}
	}

	protected override void onShow ()
	{
		base.onShow ();
	}

	protected override void onHide ()
	{
		base.onHide ();
        // Clears targetObj so a hidden tip keeps no reference to it.
        targetObj = null;
	}
}
