/*
 * Keeps one compass marker per opponent and shows or hides each marker as that player's visibility
 * changes. setup builds three parallel arrays with matching indices: players, their UI points and
 * the last visibility seen. update compares each player against that record and toggles the point
 * only on a change, and clear removes the points from the UI when the game ends.
 */
using UnityEngine;

public class CompassModule : NetModuleBase
{
    private CompassUI compassUI;
    
    private Player[] playerArr;
    private bool[] visibleArr;
    
    private CompassPoint[] pointArr;
    
    protected override void start()
    {
        base.start();
        
        compassUI = ui.getUI<CompassUI>();
    }
    
    protected override void onGameEnd()
    {
        base.onGameEnd();
        
        clear();
    }
    
    private void clear()
    {
        if (pointArr != null)
        {
            for (int i = 0; i < pointArr.Length; i += 1)
            {
                compassUI.removePoint(pointArr[i]);
            }
        }
    }
    
    private void setup()
    {
        // Sized one less than playerInfos, so the local player must appear there exactly once;
        // otherwise idx overruns the arrays or leaves a null slot, which update skips.
        playerArr = new Player[myGame.playerInfos.Length-1];
        pointArr = new CompassPoint[playerArr.Length];
        visibleArr = new bool[playerArr.Length];
        
        int idx = 0;
        for (int i = 0; i < myGame.playerInfos.Length; i += 1)
        {
            Player p = myGame.playerInfos[i].ent;
            
            if (p == myGame.player) continue;
            
            playerArr[idx] = p;
            
            pointArr[idx] = compassUI.addPoint(p);
            
            idx += 1;
        }
    }
    
    protected override void update()
    {
        base.update();
        
        if (playerArr != null)
        {
            for (int i = 0; i < playerArr.Length; i += 1)
            {
                Player p = playerArr[i];
                if (p == null) continue;
                
                // visibleArr starts all false, so players already visible get show() on the first
                // update.
                if (p.isVisible != visibleArr[i])
                {
                    if (p.isVisible)
                    {
                        pointArr[i].show();
                    } else {
                        pointArr[i].hide();
                    }
                    visibleArr[i] = p.isVisible;
                }
            }
        }
    }
}
