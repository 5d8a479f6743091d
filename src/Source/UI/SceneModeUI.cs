/*
 * Mode selection screen: setMode shows the single player or multiplayer page through panel alpha.
 * One shared click handler starts the tutorial or switches to another page by number.
 */
using UnityEngine;

public class SceneModeUI : MyPanel
{
    public UIPanel singlePage;
    public UIPanel multiPage;

    public GameObject tutorBtn;
    public GameObject singleModeBtn;
    public GameObject multiMatchBtn;
    public GameObject multiRoomBtn;

    protected override void start()
    {
        base.start();
        UIEventListener.Get(tutorBtn).onClick = onButtonClick;
        UIEventListener.Get(singleModeBtn).onClick = onButtonClick;
        UIEventListener.Get(multiMatchBtn).onClick = onButtonClick;
        UIEventListener.Get(multiRoomBtn).onClick = onButtonClick;
    }

    public void setMode(int mode)
    {
        // Only 0 and 1 are handled; any other value leaves both pages as they were.
        if (mode == 0)
        {
            multiPage.alpha = 0;
            singlePage.alpha = 1;
        }
        else if (mode == 1)
        {
            multiPage.alpha = 1;
            singlePage.alpha = 0;
        }
    }

    void onButtonClick(GameObject obj)
    {
        if (obj == tutorBtn.gameObject)
        {
            myApp.lobbyModule.startSingleMode( GameMode.tutor);
        }
        else if (obj == singleModeBtn.gameObject)
        {
            ui.switchPage(23);
        }
        else if (obj == multiMatchBtn.gameObject)
        {
            ui.switchPage(15);
        }
        else if (obj == multiRoomBtn.gameObject)
        {
            // The room list is requested before switching to the room page.
            myApp.lobbyModule.refreshRoomList();
            ui.switchPage(14);
        }
    }
}
