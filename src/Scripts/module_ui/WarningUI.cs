/*
 * Modal message box. Each set overload stores the text and at most one callback, then setFormat
 * enables the buttons, input or icon for the format and defers layout, which stacks them under the
 * label and sizes the background. The confirm and cancel buttons, Escape, and Enter in the
 * password format all hide the box before calling the plain Action if set, otherwise the
 * Action<bool> with the confirm result.
 */
using UnityEngine;
using System;

public class WarningUI : MyPanel {
    public const int FORMAT_CONFIRM = 0;
    public const int FORMAT_CONFIRM_CANCEL = 1;
    public const int FORMAT_PASSWORD = 2;
    public const int FORMAT_KEYSET = 3;
    public const int FORMAT_WARNING = 4;

    public GameObject blackMask;
    public GameObject background;
    public Transform container;
    public UILabel label;
    public UIInput inputField;
    public GameObject confirmButton;
    public GameObject cancelButton;

    public UISprite warningIcon;

    public Action onButtonClick;
    public Action<bool> onButtonClick_bool;

    private int format;

    public string input {
        get {
            return inputField.text;
        }
    }
    private string text {
        set {
            label.text = value;
        }
    }

    /// <summary>
    /// Both buttons share one handler, which tells them apart by the clicked object.
    /// </summary>
    protected override void start() {
        base.start();
        UIEventListener.Get(confirmButton.gameObject).onClick = _onButtonClick;
        UIEventListener.Get(cancelButton.gameObject).onClick = _onButtonClick;

        inputField.defaultText = string.Empty;
    }

    /// <summary>
    /// Escape cancels in every format and reports false. Enter confirms only in the password
    /// format.
    /// </summary>
    protected override void update() {
        base.update();
        if (isShow) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                hide();
                if (onButtonClick != null) {
                    onButtonClick();
                } else if (onButtonClick_bool != null) {
                    onButtonClick_bool(false);
                }
            }
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
                if (format == FORMAT_PASSWORD) {
                    hide();
                    if (onButtonClick != null) {
                        onButtonClick();
                    } else if (onButtonClick_bool != null) {
                        onButtonClick_bool(true);
                    }
                }
            }
        }
    }

    public void set(string str) {
        set(str, FORMAT_CONFIRM);
    }
    public void set(string str, int format) {
        text = str;
        onButtonClick = null;
        onButtonClick_bool = null;
        setFormat(format);
    }
    public void set(string str, int format, Action act) {
        text = str;
        onButtonClick = act;
        onButtonClick_bool = null;
        setFormat(format);
    }
    public void set(string str, int format, Action<bool> act) {
        text = str;
        onButtonClick = null;
        onButtonClick_bool = act;
        setFormat(format);
    }
    /// <summary>
    /// Every optional element is hidden and the label reset to x 0 and width 318 first, so each
    /// format starts from the same state. FORMAT_KEYSET matches no branch and shows no button.
    /// </summary>
    private void setFormat(int format) {
        this.format = format;
        confirmButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        inputField.gameObject.SetActive(false);
        warningIcon.gameObject.SetActive(false);

        setButtonText(confirmButton, getStr("ui_warning_confirm"));
        setButtonText(cancelButton, getStr("ui_warning_cancel"));

        label.lineWidth = 318;

        Vector3 vec = label.transform.localPosition;
        vec.x = 0;

        if (format == FORMAT_CONFIRM) {
            confirmButton.gameObject.SetActive(true);
            Vector3 cvec = confirmButton.transform.localPosition;
            cvec.x = 0;
            confirmButton.transform.localPosition = cvec;
        } else if (format == FORMAT_CONFIRM_CANCEL) {
            confirmButton.gameObject.SetActive(true);
            cancelButton.gameObject.SetActive(true);
            Vector3 cvec = confirmButton.transform.localPosition;
            cvec.x = -80;
            confirmButton.transform.localPosition = cvec;
            cvec = cancelButton.transform.localPosition;
            cvec.x = 80;
            cancelButton.transform.localPosition = cvec;
        } else if (format == FORMAT_PASSWORD) {
            confirmButton.gameObject.SetActive(true);
            Vector3 cvec = confirmButton.transform.localPosition;
            cvec.x = 0;
            confirmButton.transform.localPosition = cvec;
            inputField.gameObject.SetActive(true);
            inputField.text = string.Empty;
        } else if (format == FORMAT_WARNING) {
            confirmButton.gameObject.SetActive(true);
            Vector3 cvec = confirmButton.transform.localPosition;
            cvec.x = 0;
            confirmButton.transform.localPosition = cvec;
            warningIcon.gameObject.SetActive(true);
            // The label moves right and narrows to leave room for the icon.
            vec.x = 42;
            label.lineWidth = 280;
        }
        label.transform.localPosition = vec;

        // layout measures the label, so it runs after the text and width set above are applied.
        invoke(layout, 0);
    }
    /// <summary>
    /// h walks down from the label's origin. A label 40 high gives h = -50, an input 30 high sits
    /// there and leaves h = -90, and the buttons go at -96. The container is then raised by half
    /// its height to centre it, and the background is made 60 taller than the container.
    /// </summary>
    private void layout() {
        float h;
        Bounds labelBounds = NGUIMath.CalculateRelativeWidgetBounds(label.transform);
        h = -labelBounds.size.y * label.transform.localScale.y - 10;
        if (inputField.gameObject.activeInHierarchy) {
            Bounds inputBounds = NGUIMath.CalculateRelativeWidgetBounds(inputField.transform);
            inputField.transform.localPosition = new Vector3(0, h, 0);
            h -= inputBounds.size.y * inputField.transform.localScale.y + 10;
        }
        h -= 6;
        if (format== FORMAT_CONFIRM || format == FORMAT_PASSWORD || format == FORMAT_WARNING) {
            confirmButton.transform.localPosition = new Vector3(0, h, 0);
        } else {
            confirmButton.transform.localPosition = new Vector3(-80, h, 0);
            cancelButton.transform.localPosition = new Vector3(80, h, 0);
        }
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(container.transform);
        container.localPosition = new Vector3(0, bounds.size.y * 0.5f, 0);
        Vector3 vec = background.transform.localScale;
        vec.y = bounds.size.y + 60;
        background.transform.localScale = vec;
    }

    /// <summary>
    /// hide only raises a pending flag, so a callback that calls show again cancels it and the box
    /// stays open.
    /// </summary>
    private void _onButtonClick(GameObject obj) {
        bool isConfirm;
        if (obj == confirmButton) {
            isConfirm = true;
        } else {
            isConfirm = false;
        }
        hide();
        if (onButtonClick != null) {
            onButtonClick();
        } else if (onButtonClick_bool != null) {
            onButtonClick_bool(isConfirm);
        }
    }
    /// <summary>
    /// The input is focused so the password can be typed at once.
    /// </summary>
    protected override void onShow() {
        base.onShow();
        if (format == FORMAT_PASSWORD) {
            inputField.selected = true;
        }
    }
    /// <summary>
    /// The first UILabel among the button's children is used, if there is one.
    /// </summary>
    private void setButtonText(GameObject button, string text) {
        UILabel label = button.GetComponentInChildren<UILabel>();
        if (label) {
            label.text = text;
        }
    }
}
