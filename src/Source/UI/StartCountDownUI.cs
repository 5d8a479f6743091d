/*
 * Shows the lobby start countdown: 0 shows the start-now text, and any other value is formatted
 * into the countdown text.
 */
using UnityEngine;

public class StartCountDownUI : MyPanel
{
    public UILabel label;

    public void setCountDown(int i)
    {
        if (i == 0)
        {
            label.text =  getStr("ui_lobby_startNow");
        }
        else
        {
            label.text = string.Format(getStr("ui_lobby_countDown"), i);
        }
    }
}
