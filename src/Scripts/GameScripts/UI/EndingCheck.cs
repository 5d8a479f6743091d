/*
 * End-of-game message box whose close returns the player to the lobby.
 */
using UnityEngine;

public class EndingCheck : MyPanel {
    public UILabel t;

    public override void onCloseClick(GameObject obj) {
        base.onCloseClick(obj);

        BlackMask blackMaskUI = ui.getUI<BlackMask>("BlackMask");
        // Snaps a black mask on, then fades it out over one second while the altar UI hides and
        // the lobby ends the game.
        blackMaskUI.fadeIn(0, Color.black);
        blackMaskUI.fadeOut(1f);

        ui.getUI<AltarUI>().hide();
        myApp.lobbyModule.endGame();
    }


    public void setText(int endResult, string victory = "") {

        // Outside tutorial mode a result of 0 shows the bad ending and any other value the good
        // ending with victory; tutorial mode shows the enter ending.
        if (myApp.gameMode != GameMode.tutor) {
            if (endResult == 0) {
                t.text = getStr("ui_endingCheck_bad_end");
            } else {
                t.text = string.Format(getStr("ui_endingCheck_good_end"), victory);
            }
    
        }
        else 
        
        {
          
                t.text = string.Format(getStr("ui_endingCheck_enter_end"), victory);
            
        
            
        }
    }
}
