/*
 * Runs the in-game chat box. While the input field is selected the chat view is expanded; Escape
 * deselects the field and collapses the view, and a Return or KeypadEnter key-up selects it again.
 * Ending an edit with Return sends the trimmed, non-empty text through myApp.lobbyModule.say and
 * clears the field. _setActive switches the background, the content collider and the input
 * background tint together.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;


using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class InGameChatUI : MyPanel
{
    public UISprite bg;
    public UITextList textList;
    public BoxCollider contentBox;
    public InputField inputField;
    private UnityEngine.UI.Image inputFieldBG;
    private bool isEndEditing;
    private UIBase roundResultUI;
    private UIBase finalResultUI;
    public GameObject imeWarning;
    private bool _isActive;
    public bool showIMEWarning;


    protected override void start()
    {
        base.start();
        this.inputFieldBG = inputField.GetComponent<UnityEngine.UI.Image>();
        this._setActive(false);
        this.roundResultUI = this.ui.getUI<RoundResultUI>();
        this.finalResultUI = this.ui.getUI<FinalResultUI>();
        this.imeWarning.SetActive(false);
    }

    protected override void update()
    {
        base.update();
        if (EventSystem.current.currentSelectedGameObject == this.inputField.gameObject)
        {
            if (!this._isActive)
            {
                this._setActive(true);
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                EventSystem.current.SetSelectedGameObject(null);
                this._setActive(false);
            }
        }
        else if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
        {
            if (!this.isEndEditing)
            {
                this._setActive(true);
                EventSystem.current.SetSelectedGameObject(this.inputField.gameObject);
            }
            // This flag is cleared on every key-up, so only the one key-up right after a sent
            // message is skipped.
            this.isEndEditing = false;
        }
        // Holding any key hides the IME warning and clears showIMEWarning, so onShow stops
        // bringing the warning back.
        if (Input.anyKey)
        {
            imeWarning.SetActive(false);
            showIMEWarning = false;
        }
    }

    public void clearChatText()
    {
        this.textList.Clear();
    }

    public void onChatTextChange(string str)
    {
        this.textList.Add(str);
    }

    public void onEndEdit(string str)
    {
        // Editing can end without Enter, for example when focus moves away; only a Return or
        // KeypadEnter press in this frame counts as sending.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            string str2 = inputField.text;
            str2 = str2.Trim();
            if (!string.IsNullOrEmpty(str2))
            {
                myApp.lobbyModule.say(str2);
            }
            inputField.text = string.Empty;
            // While a result UI is showing, isEndEditing stays false, so the next Return key-up in
            // update selects the field again.
            if (roundResultUI.isShow || this.finalResultUI.isShow)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
            else
            {
                this.isEndEditing = true;
                EventSystem.current.SetSelectedGameObject(null);
                this._setActive(false);
            }
            // str2 is the trimmed text captured before the field was cleared; if it passes
            // hasChineseString, the warning is shown through invoke with 0.2.
            bool b = MyUtility.hasChineseString(str2);
            if (b)
            {
                this.invoke(() => {
                    this.imeWarning.SetActive(true);
                }, 0.2f, 0f);

            }
        }
        else
        {
            // When focus is lost without Enter, the chat collapses through the same 0.2 invoke.
            this.invoke(() => {
                EventSystem.current.SetSelectedGameObject(null);
                this._setActive(false);
            }, 0.2f, 0f);
        }
    }

    protected override void onShow()
    {
        base.onShow();
        inputField.gameObject.SetActive(true);
        // Nothing in this class sets showIMEWarning to true; update only clears it.
        if (showIMEWarning)
        {
            imeWarning.SetActive(true);
        }
    }

    protected override void onHide()
    {
        base.onHide();
        inputField.gameObject.SetActive(false);
    }

    public void _setActive(bool b)
    {
        this._isActive = b;
        bg.gameObject.SetActive(b);
        contentBox.enabled = b;
        // The inactive state makes the input background fully transparent instead of disabling the
        // field.
        inputFieldBG.color = (b) ? Color.white : new Color(0, 0, 0, 0);
    }
}
