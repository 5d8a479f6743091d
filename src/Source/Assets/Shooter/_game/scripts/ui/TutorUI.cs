/*
 * Shows the tutorial key hints next to the player and hides each one once the player performs that
 * action. Move and attack completion is saved, so those hints stay hidden in later sessions; the
 * trigger hint's flag lives only in memory. onGameStart schedules triggerTip through invoke.
 * triggerTip sets isStart, which update needs before it polls input in checkControlTip.
 */
using UnityEngine;

public class TutorUI : MyPanel
{
    public TutorTip keySpace;
    public TutorTip keyE;
    public TutorTip keyR;
    public TutorTip keyF;
    public TutorTip keyAttack;
    public TutorTip keyMove;
    public TutorTip keyTrigger;

    /// <summary>
    /// Set together with checkHasTrigger once the trigger key is pressed; nothing here clears it.
    /// </summary>
    private bool isKeyTriggerIsActive;

	private bool checkHasMove;
	private bool checkHasAttack;
	private bool checkHasSpSkill;
	private bool checkHasSkill;
    private bool checkHasTrigger;
	
	protected override void start ()
	{
		base.start ();

		// Each flag reads false when its key was never written.
		checkHasMove = save.read<bool> ("tutorHasMove", false);
		checkHasAttack = save.read<bool> ("tutorHasAttack", false);
		checkHasSpSkill = save.read<bool>("tutorHasSpSkill",false);
		checkHasSkill = save.read<bool> ("tutorHasSkill", false);
	}

    bool isStart;
	protected override void onGameStart ()
	{
		base.onGameStart ();
        
        invoke (triggerTip, 1, 0);
	}

	protected override void update ()
	{
		base.update ();

        if (myGame && isStart)
        {
			checkControlTip ();
		}
	}
	    
	/// <summary>
	/// Clears four in-memory flags so the move and attack hints can show again on the next
	/// triggerTip. Saved values and the trigger flag are left as they are.
	/// </summary>
	public void resetTriggerTip() {
		checkHasMove = false;
		checkHasAttack= false;
		checkHasSpSkill = false;
		checkHasSkill = false;
	}

	public void triggerTip() 
	{
		// A debug setting suppresses all hints.
		if(DebugModule.info.notip)
		{
			return;
		}

		var player = myGame.player;
        if (player)
        {
			keyAttack.target = player.transform;
			keyAttack.offset = new Vector3 (1.5f, 1.05f, 1f);
			keyMove.target = player.transform;
			keyMove.offset = new Vector3 (-1.5f, 1f, 1f);
			// Each hint is shown only if its action has not been done yet.
			keyAttack.setIsActive (!checkHasAttack);
			keyMove.setIsActive (!checkHasMove);
            isStart = true;
        }
    }

	public void openTriggerKey()
	{      
		if(DebugModule.info.notip)
		{
			return;
		}

        var player = myGame.player;
        if(player)
        {
			MyInput input = myApp.input;
			// The label shows the current binding of the trigger key.
			keyTrigger.setKey (input.getKeyName (MyInput.triggerKey));

            keyTrigger.target = player.transform;
            keyTrigger.offset = new Vector3(0f, 1.5f, 1f);
            keyTrigger.setIsActive(!checkHasTrigger);
            isStart = true;
        }
        Debug.Log("OPEN!!");
    }

    public void closeTriggerKey() 
    {
        var player = myGame.player;
        if (player)
        {
            keyTrigger.setIsActive(false);
        }
    }

	public void triggerTipScroll()
	{
	}

    private void checkControlTip()
    {
		// Any nonzero movement axis or a mainAttack press hides the matching hint and saves it as
		// done. A trigger press hides the trigger hint for this session only.
		if (checkHasMove == false) {		
			if ( RebindableInput.GetAxis("Horizontal") != 0 || RebindableInput.GetAxis("Vertical") != 0)
			{
				checkHasMove = true;
				keyMove.setIsActive(false);
				save.write ("tutorHasMove", true);
			}
		}
		if (checkHasAttack == false) {
			if (RebindableInput.GetKeyDown ("mainAttack"))
			{
				checkHasAttack = true;
				keyAttack.setIsActive(false);
				save.write ("tutorHasAttack", true);
			}
		}

        if (checkHasTrigger == false && isKeyTriggerIsActive == false)
        {
            if (RebindableInput.GetKeyDown("trigger"))
            {
                checkHasTrigger = true;
                isKeyTriggerIsActive = true;
                keyTrigger.setIsActive(false);
            }
        }
    }
}
