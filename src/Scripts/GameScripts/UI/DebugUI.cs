/*
 * Text entry panel built on a uGUI InputField: finishing an edit hands the text to onInput, clears
 * the field and hides the panel. While shown and focused it sets myApp.loseFocus, and hiding
 * resets it to false.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// UIInput dont work in 3.5.7@nguitools
/// </summary>
public class DebugUI : MyPanel {
    public InputField inputField;
    public Action<string> onInput;

    protected override void start() {
        base.start();
        var submitEvent = new InputField.SubmitEvent();
        submitEvent.AddListener(onTextEnd);
        // onEndEdit fires whenever editing ends, including when the field loses focus, so clicking
        // away also submits and hides.
        inputField.onEndEdit = submitEvent;
    }
    protected override void update() {
        base.update();
        myApp.loseFocus = isShow && inputField.isFocused;
    }

    public void onTextEnd(string str) {
        if (onInput != null) {
            onInput(inputField.text);
        }
        inputField.text = string.Empty;
        hide();
    }

    public void setText(string str) {
        inputField.text = str;
        // Puts the caret after the inserted text without selecting it.
        inputField.MoveTextEnd(false);
    }

    public bool isFocused {
        get {
            return inputField.isFocused;
        }
    }

    protected override void onShow() {
        base.onShow();
        inputField.Select();
        inputField.ActivateInputField();
        inputField.text = string.Empty;
    }
    protected override void onHide() {
        base.onHide();
        myApp.loseFocus = false;
    }
}
