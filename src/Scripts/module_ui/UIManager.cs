/*
 * Central UI module kept across scene loads. awake collects UIBase panels into uiList, and getUI
 * looks them up by type or name. start localizes labels, fades in the startup mask and opens the
 * MULTI page, after which switchPage toggles between the menu and the in-game panels. Each update
 * picks the cursor image, and onIconDrag and dropDragIcon carry an icon drag between IconSlot
 * objects, reporting completed drops to myGame.iconDragModule.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIManager : ModuleBase {
    public const float UI_SIZE = 3.0f;

    public static class Page {
        public const int Lobby = PageConst.MULTI;
        public const int LobbyMain = PageConst.MULTI_ROOMLIST;
    }

    /// <summary>
    /// key keeps the label's original text, so fillStr can resolve it again after the text has been
    /// replaced.
    /// </summary>
    class LabelEntry {
        public UILabel label;
        public string key;
        public bool autoFill = false;
    }

    public IconDragger iconDragger;
    public CursorData[] cursorDataArr;
    [HideInInspector]
    public bool showDialogCursor = false;

    /// <summary>
    /// Filled once by findUI in awake. Lookups scan it in order and return the first match.
    /// </summary>
    private List<UIBase> uiList = new List<UIBase>();
    private List<LabelEntry> autoFillLabels = new List<LabelEntry>();
    /// <summary>
    /// Because this starts at 0, an initial setCursor(0) changes nothing.
    /// </summary>
    private int prevCursorIndex = 0;

    #region
    /// <summary>
    /// canDrop is raised on these slots while a drag is in progress and lowered when it ends.
    /// </summary>
    [HideInInspector]
    public List<IconSlot> draggableSlots = new List<IconSlot>();

    private bool isDragging = false;
    public IconSlot dragIcon;
    private IconSlot dragIconSource;
    private IconSlot dragIconTarget;
    #endregion

    public UIPanel quitGameMask;

    /// <summary>
    /// Canvas and EventSystem are found by name and kept alongside this object across scene loads.
    /// </summary>
    protected override void awake() {
        base.awake();
        DontDestroyOnLoad(this.gameObject);
        DontDestroyOnLoad(GameObject.Find("Canvas"));
        DontDestroyOnLoad(GameObject.Find("EventSystem"));

        findUI(transform);
        NGUITools.soundVolume = 0.2f;
    }

    /// <summary>
    /// The first call of a drag records the source, shows dragIcon as a copy of the slot at pos and
    /// opens every registered slot for dropping. Later calls add delta to the icon's local
    /// position.
    /// </summary>
    public void onIconDrag(IconSlot slot, Vector2 pos, Vector2 delta) {
        if (!isDragging){
            dragIconSource = slot;

            dragIcon.gameObject.SetActive(true);
            dragIcon.copyFrom(slot);
            dragIcon.transform.position = pos;

            isDragging = true;
            foreach (IconSlot slot2 in draggableSlots) {
                slot2.canDrop = true;
                slot2.refreshBoxEnable();
            }
        } else {
            dragIcon.transform.localPosition = dragIcon.transform.localPosition + (Vector3)delta;
        }
    }
    /// <summary>
    /// Only a drop on a hovered IconSlot other than the source produces an IconDragEvent. Any other
    /// drop just ends the drag, and in every case the slots are closed again.
    /// </summary>
    public void dropDragIcon() {
        if (!isDragging) {
            return;
        }
        isDragging = false;
        dragIcon.gameObject.SetActive(false);
        GameObject hoveredObj = UICamera.hoveredObject;
        if (hoveredObj) {
            IconSlot targetSlot = hoveredObj.GetComponent<IconSlot>();
            if (targetSlot) {
                dragIconTarget = targetSlot;
                if (dragIconSource != dragIconTarget) {
                    IconDragEvent evt = new IconDragEvent();
                    evt.item = dragIconSource.item;
                    evt.sourceIndex = dragIconSource.dragIndex;
                    evt.sourceSpace = dragIconSource.dragSpace;
                    evt.targetIndex = dragIconTarget.dragIndex;
                    evt.targetSpace = dragIconTarget.dragSpace;
                    evt.isDropToWorld = false;
                    myGame.iconDragModule.onDrag(evt);
                }
            }
        }

        foreach (IconSlot slot in draggableSlots) {
            slot.canDrop = false;
            slot.refreshBoxEnable();
        }
    }

    /// <summary>
    /// The search is depth-first. A child with MyPanel is registered and its subtree is not
    /// searched further, while UIParent listings are added whether or not the child was a panel,
    /// without de-duplication.
    /// </summary>
    private void findUI(Transform trans) {
        for (var i = 0; i < trans.childCount; i++) {
            Transform ctrans = trans.GetChild(i);

            MyPanel mp = ctrans.GetComponent<MyPanel>();
            if (mp) {
                uiList.Add(mp);
            } else {
                findUI(ctrans);
            }

            UIParent uip = ctrans.GetComponent<UIParent>();
            if (uip) {
                if (uip.childs != null) {
                    for (int j = 0; j < uip.childs.Length; j++) {
                        uiList.Add(uip.childs[j]);
                    }
                }
            }
        }
    }
    protected override void start() {
        base.start();

        // Passing true includes inactive labels. Every label gets an entry, but only those whose
        // text begins with "str" are filled.
        foreach (UILabel lb in GetComponentsInChildren<UILabel>(true)) {
            string str = lb.text;
            LabelEntry le = new LabelEntry();
            le.label = lb;
            if (str.StartsWith("str")) {
                le.key = lb.text;
                le.autoFill = true;
            }
            autoFillLabels.Add(le);
        }
        fillStr();

        // The mask's colour is set now, and a 1.0 fade-out starts after the 0.4 delay passed to
        // invoke.
        BlackMask bs = ui.getUI<BlackMask>("BlackMask");
        bs.setColor(new Color(0.133f, 0.172f, 0.215f));
        invoke(
            () => {
                bs.fadeOut(1.0f);
            }, 0.4f);
        
        switchPage(PageConst.MULTI);
    }

    public void fillStr() {
        foreach (LabelEntry le in autoFillLabels) {
            if (le.autoFill) {
                le.label.text = getStr(le.key);
            }
            // Only labels whose font has a replacement are snapped to pixel-perfect size.
            if (le.label && le.label.font != null && le.label.font.replacement != null) {
                le.label.MakePixelPerfect();
            }
        }
    }

    protected override void onGameStart() {
        foreach (UIBase ul in uiList) {
            ul._onGameStart();
        }
    }
    /// <summary>
    /// After notifying every panel, the in-game panels are hidden as well.
    /// </summary>
    protected override void onGameEnd() {
        foreach (UIBase ul in uiList) {
            ul._onGameEnd();
        }
        showInGameUI(false);
    }
    /// <summary>
    /// Priority order: a hovered object tagged "Button" gives cursor 4, and a dialog cursor with
    /// nothing hovered gives 1. A local player whose main skill is in cooldown or who cannot act
    /// gives 3, and anything else gives 2.
    /// </summary>
    protected override void update() {
        base.update();
        if (iconDragger != null) {
            iconDragger.update();
        }
        //--显示鼠标指针
        GameObject go = UICamera.hoveredObject;
        if (go != null && go.tag == "Button") {
            setCursor(4);
        } else if (showDialogCursor && go == null) {
            setCursor(1);
        } else {
            if (myGame) {
                Player player = myGame.player;
                if (player != null && (player.cdModule.isInCDTime(player.mainSkill) || !player.canActing(false, false))) {
                    setCursor(3);
                } else {
                    setCursor(2);
                }
            } else {
                setCursor(2);
            }
        }
    }

    /// <summary>
    /// "is T" also matches subclasses. When nothing matches, a warning is logged and null is
    /// returned.
    /// </summary>
    public T getUI<T>() where T:UIBase{
        for (var i = 0; i < uiList.Count; i++ ) {
            UIBase ub = uiList[i];
            if (ub is T) {
                return (T)ub;
            }
        }
        Debug.LogWarning("找不到ui:"+typeof(T));
        return default(T);
    }
    /// <summary>
    /// Both the type and the GameObject name must match, so getUI&lt;BlackMask&gt;("InGameMask")
    /// skips other BlackMask panels.
    /// </summary>
    public T getUI<T>(string name) where T : UIBase {
        for (var i = 0; i < uiList.Count; i++) {
            UIBase ub = uiList[i];
            if (ub is T) {
                if (ub != null) {
                    if (ub.name == name) {
                        return (T)ub;
                    }
                }else{
                    return (T)ub;
                }
            }
        }
        Debug.LogWarning("找不到ui:" + typeof(T));
        return default(T);
    }
    /// <summary>
    /// Exact runtime types are compared, so unlike the generic overloads, a subclass of type does
    /// not match.
    /// </summary>
    public UIBase getUI(Type type) {
        for (var i = 0; i < uiList.Count; i++) {
            UIBase ub = uiList[i];
            if (ub.GetType() == type) {
                return ub;
            }
        }
        Debug.LogWarning("找不到ui:" + type);
        return null;
    }
    /// <summary>
    /// Showing covers only five panels. Hiding also closes the rank, fragment, store, boss and
    /// altar panels and clears the in-game mask. Each panel looked up here must exist in uiList.
    /// </summary>
    public void showInGameUI(bool b) {
        //显示战斗界面ui
        UIBase timeOutUI = getUI<TimeOutUI>();
        UIBase statusInfoUI = getUI<StatusInfoUI>();
        UIBase bagUI = getUI<BagUI>();
        UIBase emotionKeyUI = getUI<EmotionKeyUI>();
        UIBase altarUI = getUI<AltarUI>();
        UIBase bossUI = getUI<BossUI>();
        UIBase storeUI = getUI<StoreUI>();
        UIBase rankUI = getUI<RankUI>();
        UIBase fragUI = getUI<FragmentTipUI>();
        InGameOptionUI igoUI = getUI<InGameOptionUI>();
        BlackMask blackMaskInGame = getUI<BlackMask>("InGameMask");
        if (b) {
            timeOutUI.show();
            statusInfoUI.show();
            bagUI.show();
            emotionKeyUI.show();
            igoUI.show();
        }else{
            timeOutUI.hide();
            statusInfoUI.hide();
            bagUI.hide();
            emotionKeyUI.hide();
            igoUI.hide();
            rankUI.hide();
            fragUI.hide();
            storeUI.hide();
            bossUI.hide();
            altarUI.hide();
            blackMaskInGame.clear();
        }
    }

    /// <summary>
    /// IN_GAME swaps the login background and menu for the chat and in-game panels. Any other page
    /// restores the menu and hands the id to MenuUI.
    /// </summary>
    public void switchPage(int page) {
        UIBase loginBGUI = getUI<LoginBGUI>();
        MenuUI menuUI = getUI<MenuUI>();
        UIBase inGameChatUI = getUI<InGameChatUI>();
        if (page == PageConst.IN_GAME) {
            loginBGUI.hide();
            menuUI.hide();
            inGameChatUI.show();
            showInGameUI(true);
        } else {
            inGameChatUI.hide();
            showInGameUI(false);
            loginBGUI.show();
            menuUI.show();
            menuUI.switchPage(page);
        }
    }

    /// <summary>
    /// Cursor.SetCursor runs only when the index changes. Index 0 restores the system cursor and n
    /// uses cursorDataArr[n - 1], so the index 4 set by update reads element 3.
    /// </summary>
    public void setCursor(int index) {
        if (prevCursorIndex != index) { //--只有发生变化的情况下，才更新鼠标
            if (index == 0) {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            } else {
                CursorData cd = cursorDataArr[index - 1];
                Cursor.SetCursor(cd.texture, cd.hotspot, CursorMode.Auto);
            }
        }
        prevCursorIndex = index;
    }
    public void showQuitGameMask() {
        quitGameMask.alpha = 0.6f;
    }
    private void OnApplicationQuit() {
    }
}
[System.Serializable]
public class CursorData {
    public Texture2D texture;
    public Vector2 hotspot;
}
