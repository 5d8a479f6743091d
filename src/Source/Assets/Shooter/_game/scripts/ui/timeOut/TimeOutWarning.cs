/*
 * Plays the time-out warning animation once per round, when round state is 0 and timeCount is
 * between 10 and 30 inclusive; onRoundStart rearms it.
 */
using UnityEngine;

public class TimeOutWarning : MyPanel
{
    public UILabel label;

    public Animator anim;
    
    private bool hasPerformed;

    protected override void start ()
    {
        base.start ();

        // The animator stays off until the warning first plays.
        anim.enabled = false;
		onLanguageChange ();
		myApp.onLanguageChange += onLanguageChange;
    }

	private void onLanguageChange ()
	{
		label.text = getStr ("ui_timeOutWarning");
	}

    public void onRoundStart() {
        hasPerformed = false;
    }

    protected override void update ()
    {
        base.update ();

		if (!myGame) {
			return;
		}
		if (myGame.ruleModule.roundState == 0 &&
            myGame.ruleModule.timeCount >= 10 &&
            myGame.ruleModule.timeCount <= 30 &&
            !hasPerformed) {

            anim.enabled = true;
            anim.SetTrigger ("t_perform");
            hasPerformed = true;
        }
    }
}
