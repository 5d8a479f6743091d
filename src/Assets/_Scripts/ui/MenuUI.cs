/*
 * Main lobby menu. It wires the main, collect and option tab buttons, collects the sub-page panels
 * from ui, and shows the player's name, avatar, level and experience. Clicks call ui.switchPage
 * with a PageType. This class's switchPage hides every sub-page, shows the panel or panels for the
 * chosen page, marks the matching main tab selected, and shows the collect or option sub-tab row
 * only for pages of that tab. currMultiPage, currCollectPage and currOptionPage remember the last
 * page of each tab so that clicking the tab again reopens it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MenuUI : MyPanel
{

    public UISprite[] titleImg;
    public GameObject[] mainButtons;
    private MyPanel[] pagePanels;
    /// <summary>
    /// Maps a main button index to a page id, and its length sizes pagePanels. onButtonClick only
    /// uses it for indices 0 and 2, because 1, 3 and 4 reopen remembered pages and 5 asks to quit.
    /// </summary>
    private int[] pageIndex = new int[] {
        10, //PageType.SCENE_MODE,
        11,
        12, //PageType.HERO_UI,
        13,
        7
    };

    public UILabel usernameLabel;
    public UITexture userAvatar;
    public ValueBar playerExpBar;
    public UILabel playerLevelLabel;
    public GameObject playerExpPane;
    public GameObject friendsButton;

    private SceneModeUI sceneMode;
    private RoomListUI roomListUI;
    private MultiCharUI multiCharUI;
    private SingleCharUI singleCharUI;
    private RoomCharUI roomCharUI;
    private HeroUI heroUI;
    private ItemCollectUI itemCollectUI;
    private HeroPickUI heroPickUI;
    private KeySetUI keySetUI;
    private EmotionSetUI emotionUI;
    private OptionUI optionUI;
    private MedalCollectUI medalCollectUI;

    public GameObject returnButton;
    public Action onReturnClick;

    public GameObject[] collectButtonArr;
    public GameObject[] optionButtonArr;

    public GameObject changeNameButton;
    public UnityEngine.UI.Text usernameText;

    /// <summary>
    /// -1 stops onShow from showing a panel from pagePanels.
    /// </summary>
    private int currButtonIndex = -1;

    private List<MyPanel> pages = new List<MyPanel>();

    /// <summary>
    /// Starting pages for the multiplayer, collect and option tabs until switchPage records a newer
    /// one.
    /// </summary>
    private int currMultiPage = PageType.ROOM_LIST;
    private int currCollectPage = PageType.ITEM_COLLECT;
    private int currOptionPage = PageType.KEYSET;

    protected override void start()
    {
        base.start();

        for (int i = 0; i < mainButtons.Length; i++) {
            getEvent(mainButtons[i]).onClick = onButtonClick;
        }

        for (int i = 0; i < collectButtonArr.Length; i++) {
            getEvent(collectButtonArr[i]).onClick = onCollectButtonClick;
        }

        for (int i = 0; i < optionButtonArr.Length; i++) {
            getEvent(optionButtonArr[i]).onClick = onOptionButtonClick;
        }

        pagePanels = new MyPanel[pageIndex.Length];

        sceneMode = ui.getUI<SceneModeUI>();
        roomListUI = ui.getUI<RoomListUI>();
        multiCharUI = ui.getUI<MultiCharUI>();
        roomCharUI = ui.getUI<RoomCharUI>();
        heroUI = ui.getUI<HeroUI>();
        itemCollectUI = ui.getUI<ItemCollectUI>();
        heroPickUI = ui.getUI<HeroPickUI>();
        keySetUI = ui.getUI<KeySetUI>();
        emotionUI = ui.getUI<EmotionSetUI>();
        optionUI = ui.getUI<OptionUI>();
        singleCharUI = ui.getUI<SingleCharUI>();
        medalCollectUI = ui.getUI<MedalCollectUI>();

        // Every sub-page goes in this list so that switchPage and onHide can hide them all.
        // heroPickUI is shared by several pages and is shown next to them.
        pages.Add(sceneMode);
        pages.Add(roomListUI);
        pages.Add(multiCharUI);
        pages.Add(roomCharUI);
        pages.Add(heroUI);
        pages.Add(itemCollectUI);
        pages.Add(heroPickUI);
        pages.Add(keySetUI);
        pages.Add(emotionUI);
        pages.Add(optionUI);
        pages.Add(singleCharUI);
        pages.Add(medalCollectUI);

        getEvent(returnButton).onClick = onReturnBtnClick;
        getEvent(friendsButton).onClick = onFriendsBtnClick;
        getEvent(changeNameButton).onClick = onChangeNameClick;

        setupUsername();

        // The avatar comes from Steam only while steam.isWork is true; otherwise the avatar widget
        // is hidden.
        if (steam.isWork) {
            userAvatar.mainTexture = steam.userInfo.getMyAvatar();
        } else {
            userAvatar.gameObject.SetActive(false);
        }

        // Subscribes for later language changes and applies the current language once now.
        myApp.onLanguageChange += onLanguageChange;
        onLanguageChange();

        // The name text stays hidden until onShow turns it on.
        usernameText.gameObject.SetActive(false);
    }

    private void onLanguageChange()
    {
        // The "tchinese" language shows the first title image and every other language shows the
        // second, so titleImg needs at least two entries.
        if (myApp.language == "tchinese") {
            titleImg[0].gameObject.SetActive(true);
            titleImg[1].gameObject.SetActive(false);
        } else {
            titleImg[0].gameObject.SetActive(false);
            titleImg[1].gameObject.SetActive(true);
        }
    }

    protected override void update()
    {
        base.update();

        int currExp = myApp.playerAccount.playerCurrExp;

        int level = myApp.playerAccount.playerLevel;
        // The experience table is indexed by level. At the last level, both current and max take
        // the second-to-last entry so the bar reads full: with 31 entries and level 30, both
        // become the value at index 29.
        int expMax = data.playerLevelExpMax[level];

        if (level == data.playerLevelExpMax.Length - 1) {
            currExp = expMax = data.playerLevelExpMax[data.playerLevelExpMax.Length - 2];
        }

        playerExpBar.setValue(currExp, expMax);
        playerLevelLabel.text = "lv." + level;

        // The first main tab is disabled while the player is in a lobby room.
        if (myApp.lobbyModule.isInRoom) {
            setButtonEnabled(mainButtons[0], false);
        } else {
            setButtonEnabled(mainButtons[0], true);
        }
    }

    private void onChangeNameClick(GameObject obj)
    {
        WarningUI warning = ui.getUI<WarningUI>();

        // Opens an input dialog whose confirm callback is onSetUsername.
        warning.set(getStr("ui_warning_inputYourID"), WarningType.INPUT, onSetUsername);
        warning.show();
    }

    public void onSetUsername()
    {
        WarningUI warningUI = ui.getUI<WarningUI>();

        // Trimmed input. An empty input reopens the dialog after 0.2 seconds only when the account
        // has no name yet; otherwise it is ignored and the old name is kept.
        string userName = warningUI.input.Trim();

        if (string.IsNullOrEmpty(userName)) {
            if (string.IsNullOrEmpty(myApp.playerAccount.userName)) {
                invoke(() =>
                    {
                        warningUI.set("ui_warning_inputIDEmpty", WarningType.INPUT, onSetUsername);                  
                        warningUI.show();
                    }, 0.2f);
            }
        } else {
            // A non-empty name is stored on the account, saved under the "userName" key and shown,
            // and then the tutorial module is told it is done.
            myApp.playerAccount.userName = userName;
            myApp.saveModule.write("userName", myApp.playerAccount.userName);
            usernameText.text = myApp.playerAccount.userName;

            myApp.tutorModule.onSetUsernameDone();
        }
    }

    public void setupUsername()
    {
        usernameText.text = myApp.playerAccount.userName;
    }

    private void onFriendsBtnClick(GameObject obj)
    {
        steam.lobby.showLobbyFriends();
    }

    /// <summary>
    /// Finds the clicked button's index. Indices 1, 3 and 4 reopen the remembered page for their
    /// tab. Index 5 asks a yes/no question and, on yes, shows the quit mask before
    /// Application.Quit. Any other index looks its page up in pageIndex.
    /// </summary>
    private void onButtonClick(GameObject obj)
    {
        int index = -1;

        for (int i = 0; i < mainButtons.Length; i++) {
            if (obj == mainButtons[i].gameObject) {
                index = i;
                break;
            }
        }

        if (index == 1) {
            ui.switchPage(currMultiPage);
        } else if (index == 3) {
            ui.switchPage(currCollectPage);
        } else if (index == 4) {
            ui.switchPage(currOptionPage);
        } else if (index == 5) {
            WarningUI warning = ui.getUI<WarningUI>();
            warning.set(getStr("ui_warning_exitAppCheck"), WarningType.YESNO, (bool result) =>
                {
                    if (result) {
                        ui.showQuitGameMask();
                        Application.Quit();
                    }
                });
            warning.show();
        } else {
            ui.switchPage(pageIndex[index]);
        }
    }

    /// <summary>
    /// Hides every non-null page panel, every sub-page, the start countdown panel and the name
    /// text.
    /// </summary>
    protected override void onHide()
    {
        base.onHide();

        for (int i = 0; i < pagePanels.Length; i++) {
            if (pagePanels[i] != null) {
                pagePanels[i].hide();
            }
        }

        for (int i = 0; i < pages.Count; i++) {
            pages[i].hide();
        }

        StartCountDownUI countDown = ui.getUI<StartCountDownUI>();
        countDown.hide();

        usernameText.gameObject.SetActive(false);
    }

    protected override void onShow()
    {
        base.onShow();

        if (currButtonIndex >= 0) {
            pagePanels[currButtonIndex].show();
        }

        usernameText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears the selection on all main tabs and hides all sub-pages first, so only the branch
    /// taken below leaves anything shown or selected. An unknown page leaves everything hidden and
    /// both sub-tab rows off.
    /// </summary>
    public void switchPage(int page)
    {
        for (int i = 0; i < mainButtons.Length; i++) {
            setButtonSelected(mainButtons[i], false);
        }

        for (int i = 0; i < pages.Count; i++) {
            pages[i].hide();
        }

        int optionIndex = -1;
        int collectIndex = -1;

        bool isShowReturnBtn = false;

        // Only the scene-mode, single, room-list, multi and room character pages are recorded as
        // lobbyModule.lastPage.
        if (page == PageType.SCENE_MODE) {
            myApp.lobbyModule.lastPage = page;

            sceneMode.show();
            sceneMode.setMode(0);

            setButtonSelected(mainButtons[0], true);
        } else if (page == PageType.SCENE_MODE2) {
            // SCENE_MODE2 reuses the sceneMode panel in mode 1 and selects the second main tab.
            sceneMode.show();
            sceneMode.setMode(1);

            setButtonSelected(mainButtons[1], true);
        } else if (page == PageType.SINGLE_CHAR) {
            myApp.lobbyModule.lastPage = page;

            // The three character pages are the only ones that show the return button, and all of
            // them show heroPickUI next to their own panel.
            isShowReturnBtn = true;

            singleCharUI.show();


            heroPickUI.show();

            setButtonSelected(mainButtons[0], true);
        } else if (page == PageType.ROOM_LIST) {
            myApp.lobbyModule.lastPage = page;

            roomListUI.show();

            currMultiPage = PageType.ROOM_LIST;

            setButtonSelected(mainButtons[1], true);
        } else if (page == PageType.MULTI_CHAR) {
            myApp.lobbyModule.lastPage = page;

            multiCharUI.show();

            isShowReturnBtn = true;

            heroPickUI.show();

            currMultiPage = PageType.MULTI_CHAR;

            setButtonSelected(mainButtons[1], true);
        } else if (page == PageType.ROOM_CHAR) {
            myApp.lobbyModule.lastPage = page;

            roomCharUI.show();

            isShowReturnBtn = true;

            heroPickUI.show();

            currMultiPage = PageType.ROOM_CHAR;

            setButtonSelected(mainButtons[1], true);
        } else if (page == PageType.HERO_UI) {
            heroUI.show();

            heroPickUI.show();
            
            setButtonSelected(mainButtons[2], true);
        } else if (page == PageType.ITEM_COLLECT) {
            // Item and letter collections share itemCollectUI and differ only in the grid index
            // given to refreshGrid, 0 or 1.
            itemCollectUI.refreshGrid(0);
            itemCollectUI.show();

            currCollectPage = page;

            // collectIndex and optionIndex pick the selected sub-tab below; while one stays -1,
            // its button row is hidden.
            collectIndex = 0;

            setButtonSelected(mainButtons[3], true);
        } else if (page == PageType.LETTER_COLLECT) {
            itemCollectUI.refreshGrid(1);
            itemCollectUI.show();

            currCollectPage = page;

            collectIndex = 1;

            setButtonSelected(mainButtons[3], true);
        } else if (page == PageType.MEDAL_COLLECT) {
            medalCollectUI.show();

            currCollectPage = page;

            collectIndex = 2;

            setButtonSelected(mainButtons[3], true);
        } else if (page == PageType.HOTKEY) {
            emotionUI.show();

            currOptionPage = page;

            optionIndex = 0;

            setButtonSelected(mainButtons[4], true);
        } else if (page == PageType.KEYSET) {
            keySetUI.show();

            currOptionPage = page;

            optionIndex = 1;

            setButtonSelected(mainButtons[4], true);
        } else if (page == PageType.OPTION) {
            optionUI.show();

            currOptionPage = page;

            optionIndex = 2;

            setButtonSelected(mainButtons[4], true);
        }

        if (collectIndex >= 0) {
            // Shows the collect row and selects only the button whose position equals
            // collectIndex.
            for (int i = 0; i < collectButtonArr.Length; i++) {
                collectButtonArr[i].SetActive(true);
                setButtonSelected(collectButtonArr[i], i == collectIndex);
            }
        } else {
            for (int i = 0; i < collectButtonArr.Length; i++) {
                collectButtonArr[i].SetActive(false);
            }
        }

        if (optionIndex >= 0) {
            for (int i = 0; i < optionButtonArr.Length; i++) {
                optionButtonArr[i].SetActive(true);
                setButtonSelected(optionButtonArr[i], i == optionIndex);
            }
        } else {
            for (int i = 0; i < optionButtonArr.Length; i++) {
                optionButtonArr[i].SetActive(false);
            }
        }

        // Uses the flag set by the branches above.
        returnButton.gameObject.SetActive(isShowReturnBtn);
    }

    private void onCollectButtonClick(GameObject obj)
    {
        // Starts at 0, so an object that is not in the array falls through to the item collection
        // page.
        int index = 0;

        for (int i = 0; i < collectButtonArr.Length; i++) {
            if (collectButtonArr[i] == obj) {
                index = i;
                break;
            }
        }

        if (index == 0) {
            ui.switchPage(PageType.ITEM_COLLECT);
        } else if (index == 1) {
            ui.switchPage(PageType.LETTER_COLLECT);
        } else if (index == 2) {
            ui.switchPage(PageType.MEDAL_COLLECT);
        }
    }

    private void onOptionButtonClick(GameObject obj)
    {
        // Starts at 0, so an object that is not in the array falls through to the hotkey page.
        int index = 0;

        for (int i = 0; i < optionButtonArr.Length; i++) {
            if (optionButtonArr[i] == obj) {
                index = i;
                break;
            }
        }

        if (index == 0) {
            ui.switchPage(PageType.HOTKEY);
        } else if (index == 1) {
            ui.switchPage(PageType.KEYSET);
        } else if (index == 2) {
            ui.switchPage(PageType.OPTION);
        }
    }

    private void onReturnBtnClick(GameObject obj)
    {
        // Pages set this callback when shown; MultiCharUI, for one, assigns it in its onShow.
        if (onReturnClick != null) {
            onReturnClick();
        }
    }

    public void setReturnButtonEnable(bool b)
    {
        // Changes the return button's enabled state without changing whether it is visible.
        setButtonEnabled(returnButton, b);
    }
}
