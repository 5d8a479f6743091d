/*
 * Lets the player rebind input keys. start gathers the OCKeySet slots from the basic, bag and
 * emote grids into one list, and each slot's position in that list is its binding index. Clicking
 * a slot opens a WarningUI prompt and arms key capture. lateUpdate takes the next pressed key and
 * stores it with myApp.input.setKey, and in continue mode it steps through each index in turn.
 * onSetKeyChange shows each bound key name and flags names that are bound more than once.
 */
using UnityEngine;

using System;
using System.Collections.Generic;



using UnityEngine.UI;

public class KeySetUI : MyPanel {
    public UIGrid basicKeyGrid;
    public UIGrid bagKeyGrid;
    public UIGrid emoKeyGrid;
    public GameObject continuBtn;
    public GameObject resetBtn;
    /// <summary>
    /// Order matters: index i here is the binding index passed to setKey and getKeyName, and it is
    /// also the suffix of the slot's ui_option_keySet label key.
    /// </summary>
    private List<OCKeySet> keySetList;
    private WarningUI warningUI;
    private int currKeySetIndex = -1;
    private bool isFetching;
    private bool isContinu;
    private bool isContinuSet = false;

    protected override void start() {
        base.start();
        this.keySetList = new List<OCKeySet>();
        OCKeySet[] componentsInChildren = this.basicKeyGrid.GetComponentsInChildren<OCKeySet>(true);
        // These length checks only log an error; a mismatch still adds the slots and shifts the
        // indices of every later grid.
        if (componentsInChildren.Length != MyInput.buttonName.Length + 4) {
            Debug.LogError("keySet長度不符");
        }
        this.keySetList.AddRange(componentsInChildren);
        componentsInChildren = this.bagKeyGrid.GetComponentsInChildren<OCKeySet>(true);
        if (componentsInChildren.Length != MyInput.bagBtnName.Length) {
            Debug.LogError("keySet長度不符");
        }
        this.keySetList.AddRange(componentsInChildren);
        componentsInChildren = this.emoKeyGrid.GetComponentsInChildren<OCKeySet>(true);
        if (componentsInChildren.Length != MyInput.emoBtnName.Length) {
            Debug.LogError("keySet長度不符");
        }
        this.keySetList.AddRange(componentsInChildren);
        for (int i = 0; i < this.keySetList.Count; i++) {
            this.keySetList[i].index = i;
            this.keySetList[i].onClick = new Action<OCKeySet>(this.onSlotClick);
        }
        // The labels are first filled through invoke with 1, and again on every onKeySetChange.
        this.invoke(new Action(this.onSetKeyChange), 1f, 0f);
        this.getEvent(this.continuBtn).onClick = new UIEventListener.VoidDelegate(this.onContinuClick);
        this.getEvent(this.resetBtn).onClick = new UIEventListener.VoidDelegate(this.onResetClick);
        this.warningUI = this.ui.getUI<WarningUI>();
        this.myApp.input.onKeySetChange += new Action(this.onSetKeyChange);
        this.myApp.onLanguageChange += new Action(this.onLanguageChange);
        this.onLanguageChange();
    }

    private void onLanguageChange() {
        for (int i = 0; i < this.keySetList.Count; i++) {
            this.keySetList[i].setLabel(getStr("ui_option_keySet" + i));
        }
    }

    protected override void lateUpdate() {
        base.lateUpdate();
        // isFetching is set only by showKeySetDialog through invoke with 0.06, not in the click
        // handler itself.
        if (isFetching && Input.anyKeyDown) {
            KeyCode keyCode = myApp.input.FetchPressedKey();
            // Escape cancels capture, including a continue run, without binding anything.
            if (keyCode == KeyCode.Escape) {
                this.isFetching = false;
                this.isContinu = false;
                this.warningUI.hide();
            }
            else {

                this.myApp.input.setKey(this.currKeySetIndex, keyCode);
                if (this.isContinu) {
                    // In continue mode, binding the last index ends the run; otherwise the prompt
                    // moves on to the next action's label.
                    if (this.currKeySetIndex >= this.keySetList.Count - 1) {
                        this.isFetching = false;
                        this.isContinu = false;
                        this.warningUI.hide();
                    }
                    else {
                        this.currKeySetIndex++;
                        this.warningUI.set(string.Format(getStr("ui_warning_setKey"), this.getStr("ui_option_keySet" + this.currKeySetIndex)), 3);
                    }
                }
                else {
                    this.isFetching = false;
                    this.warningUI.hide();
                }
            }
        }
    }

    private void onSlotClick(OCKeySet slot) {
        this.showKeySetDialog(slot.index);
    }

    private void showKeySetDialog(int index) {
        this.currKeySetIndex = index;
        this.warningUI.set(string.Format(getStr("ui_warning_setKey"), this.getStr("ui_option_keySet" + index)), 3);
        this.warningUI.show();
        this.invoke(() => {
            this.isFetching = true;
        }, 0.06f, 0f);
    }

    private void onSetKeyChange() {
        List<string> list = new List<string>();
        List<string> list2 = new List<string>();
        for (int i = 0; i < this.keySetList.Count; i++) {
            string keyName = myApp.input.getKeyName(i);
            this.keySetList[i].setKey(keyName);
            this.keySetList[i].setIsRepeat(false);
            // list2 collects the names seen so far, and list gets another copy of a name for each
            // further repeat.
            if (!list2.Contains(keyName)) {
                list2.Add(keyName);
            }
            else {
                list.Add(keyName);
            }
        }
        // This second pass flags every slot whose shown key matches a repeated name, including the
        // first slot bound to it.
        for (int j = 0; j < this.keySetList.Count; j++) {
            for (int k = 0; k < list.Count; k++) {
                if (this.keySetList[j].keyLabel.text == list[k]) {
                    this.keySetList[j].setIsRepeat(true);
                }
            }
        }
    }

    private void onContinuClick(GameObject obj) {
        this.isContinu = true;
        // Continue mode always starts from index 0.
        this.showKeySetDialog(0);
    }

    private void onResetClick(GameObject obj) {
        myApp.input.resetKey();
    }
}
