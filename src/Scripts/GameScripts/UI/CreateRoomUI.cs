/*
 * Room creation form tied to the lobby module: onShow loads saved settings into the fields, the
 * private toggle flips the module flag directly, and confirm copies the fields into the module,
 * saves them, starts match creation and disables the button until the form is shown again.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateRoomUI : MyPanel {
    public UIInput roomNameInput;
    public ArrowField memberArrowField;
    public ArrowField roundArrowField;
    public SwitchButton privateGameBtn;
    public GameObject confirmButton;

    protected override void start() {
        base.start();
        getEvent(confirmButton).onClick = onConfirmClick;
        getEvent(privateGameBtn).onClick = onSetPrivateGameClick;
    }

    void onSetPrivateGameClick(GameObject obj) {
        var mm = myApp.lobbyModule;
        mm.isPrivateGame = !mm.isPrivateGame;
        privateGameBtn.setIsOn(mm.isPrivateGame);
    }

    void onConfirmClick(GameObject obj) {
        var mm = myApp.lobbyModule;
        var roomName = roomNameInput.text;
        var realRoomName = roomName;
        // An empty name becomes the localized default filled with the account user name, with
        // commas and colons turned into spaces, so a user name a:b appears as a b.
        if (string.IsNullOrEmpty(realRoomName)) {
            realRoomName = string.Format(getStr("ui_login_defaultRoomName"), myApp.playerAccount.userName);
            if (realRoomName.Contains(",")) {
                realRoomName = realRoomName.Replace(',', ' ');
            }
            if (realRoomName.Contains(":")) {
                realRoomName = realRoomName.Replace(':', ' ');
            }
        }
        mm.roomName = realRoomName;

        mm.playerCount = memberArrowField.fieldValue;
        mm.roundCount = roundArrowField.fieldValue;

        // The typed text, not the defaulted name, is saved, so an empty field stays empty the next
        // time the form loads.
        mm.saveCreateRoomSetting(roomName);
        mm.createMatch();
        // Stops repeated confirms; onShow enables the button again.
        setButtonEnabled(confirmButton, false);
    }

    protected override void onShow() {
        base.onShow();
        var mm = myApp.lobbyModule;
        mm.loadCreateRoomSetting();
        var roomName = mm.roomName;
        var playerCount = mm.playerCount;
        var roundCount = mm.roundCount;
        roomNameInput.text = roomName;
        memberArrowField.setDefaultValue(playerCount);
        roundArrowField.setDefaultValue(roundCount);
        setButtonEnabled(confirmButton, true);
        privateGameBtn.setIsOn(mm.isPrivateGame);
    }
}
