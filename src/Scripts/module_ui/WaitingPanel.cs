/*
 * Waiting panel whose text and optional cancel callback are both supplied by set. The cancel
 * button calls that callback without hiding the panel.
 */
using UnityEngine;
using System;

public class WaitingPanel : MyPanel {
    public UILabel label;
    public GameObject cancelButton;
    public Action onCancel;

    protected override void start() {
        base.start();
        getEvent(cancelButton).onClick = onCancelClick;
    }
    public void set(string text, Action onCancel = null) {
        label.text = text;
        this.onCancel = onCancel;
    }
    private void onCancelClick(GameObject obj) {
        if (onCancel != null) {
            onCancel();
        }
    }
}
