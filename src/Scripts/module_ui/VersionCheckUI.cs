/*
 * Wrong-version panel that shows a localized message. Its button opens the trimmed link with
 * Application.OpenURL and then hides the panel.
 */
using UnityEngine;

public class VersionCheckUI:MyPanel{
    public UIButton button;
    public string link;
    public UILabel label;

    protected override void start() {
        base.start();
        getEvent(button).onClick += onButtonClick;

        label.text = getStr("ui_login_wrong_version");
    }
    private void onButtonClick(GameObject obj) {
        Application.OpenURL(link.Trim());
        hide();
    }
}
