/*
 * Each frame, writes the rule module's timeCount to the label in minute, second and third-field
 * form from getMinSec, and flashes the label with a colour tween as time runs low.
 */
using UnityEngine;

public class TimeOutUI : MyPanel
{
	public UILabel timeText;
	public TweenColor tween;

	protected override void update ()
	{
		base.update ();
		
		if (myGame) {
			int min, sec, ms;
			MyUtility.getMinSec (myGame.ruleModule.timeCount, out min, out sec, out ms);
			string str = string.Format ("{0}:{1:00}'{2:00}", min, sec, ms);
			// Zero and 30 or more show plain white. Below 10 the tween runs at 0.2 seconds, and
			// from 10 to below 30 at 0.4.
			if (myGame.ruleModule.timeCount == 0) {
				timeText.color = Color.white;
				tween.enabled = false;
			} else if (myGame.ruleModule.timeCount < 10) {
				tween.enabled = true;
				tween.duration = 0.2f;
			} else if (myGame.ruleModule.timeCount < 30) {
				tween.enabled = true;
				tween.duration = 0.4f;
			} else {
				timeText.color = Color.white;
				tween.enabled = false;
			}
			timeText.text = str;
		}
	}
}
