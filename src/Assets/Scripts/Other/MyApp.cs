/*
 * Holds the single application-wide object that creates and wires the shared subsystems and
 * receives Unity lifecycle calls from MyAppBehaviour. MyAppBehaviour calls setupInstance, then
 * setBehaviour, then awake, because awake reads behaviour.net and behaviour.gameObject; start and
 * update follow from Unity's Start and Update. awake attaches most modules as components on the
 * behaviour's GameObject and collects them with the UI manager into moduleList, which onGameStart
 * and onGameEnd broadcast to. setStringTable switches the loaded text and font set, then refreshes
 * the UI and notifies onLanguageChange listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// 應用程式主類別
/// </summary>
public class MyApp
{
    /// <summary>
    /// Set only by setupInstance, so instance is null until then and callers such as MyMonoObject
    /// must allow for that.
    /// </summary>
    private static MyApp _instance;//類別單件實例
    public MyAppBehaviour behaviour;
    public MySteam steam;
    public Database data;//遊戲資料庫
    public UIManager ui;//UI 管理器
    public MyInput input;//輸入模組
    public NetManager net;
    public SoundModule soundMod;//音效模組
    public StringTable stringTable;
    public SaveModule saveModule;//設定存檔模組
    public LobbyModule lobbyModule;//大廳模組
    public VersionCheckModule versionCheck;//版本檢查模組
    public PlayerAccountModule playerAccount;//玩家帳號模組
    public DebugModule debugModule;//除錯模組
    public TutorModule tutorModule;//教學模組
    public PurchaseModule purchaseModule;//購買模組
    public EndGameRecord endGameRecord;//遊戲結算記錄
    public MyGame myGame;//遊戲主類別
    public bool loseFocus;
    public string gameVersion;

    public GameMode gameMode;

    public Action onLanguageChange;

    private bool isQuitting;

    public bool isPro;
    public string language;

    /// <summary>
    /// Filled once in awake with ui first, then every ModuleBase component on the behaviour's
    /// GameObject; this order is the broadcast order of onGameStart and onGameEnd.
    /// </summary>
    private List<ModuleBase> moduleList = new List<ModuleBase>();

    private MyApp()
    {
    }

    public static void setupInstance()
    {
        _instance = new MyApp();
    }

    public static MyApp instance
    {
        get
        {
            return _instance;
        }
    }

    public bool isInGame
    {
        get
        {
            // Relies on MyGame's implicit bool conversion, so it reflects whether a game instance
            // is currently assigned.
            return myGame;
        }
    }

    public void setBehaviour(MyAppBehaviour behaviour)
    {
        this.behaviour = behaviour;
    }

    public void awake()
    {
        steam = new MySteam();
        steam.setup();

        data = Database.instance;
        // English is loaded as a default so strings exist before start replaces it with the
        // language reported by the Steam user info.
        string lang = "english";
        data.setup();

        stringTable = new StringTable();
        setStringTable(lang);

        ui = MyUtility.findComponent<UIManager>("UI");

        net = behaviour.net;

        GameObject obj = behaviour.gameObject;
        input = obj.AddComponent<MyInput>();

        saveModule = new SaveModule();
        versionCheck = obj.AddComponent<VersionCheckModule>();
        debugModule = obj.AddComponent<DebugModule>();
        soundMod = obj.AddComponent<SoundModule>();

        lobbyModule = obj.AddComponent<LobbyModule>();

        playerAccount = obj.AddComponent<PlayerAccountModule>();
        tutorModule = obj.AddComponent<TutorModule>();

        purchaseModule = obj.AddComponent<PurchaseModule>();

        endGameRecord = obj.AddComponent<EndGameRecord>();

        moduleList.Add(ui);
        moduleList.AddRange(obj.GetComponents<ModuleBase>());

        // One-off check with a delay argument of 1, so the first Steam warning can appear shortly
        // after startup; update keeps checking every frame afterwards.
        InvokeManager.invoke(() =>
        {
            if (!steam.isWork)
            {
                WarningUI warn = ui.getUI<WarningUI>();
                warn.set(stringTable.get("ui_warning_no_steam"), 4, quit);
                warn.show();
            }
        }, 1, 0);
    }


    void quit()
    {
        Application.Quit();
    }

    public void start()
    {
        steam.storage.readFromCloud();
        steam.purchase.checkIsPro();
        string gameLanguage = steam.userInfo.getGameLanguage();
        setStringTable(gameLanguage);

        // Network activation, the lobby scene load and the menu music are deferred with a delay
        // argument of 0.3 instead of running in this frame.
        InvokeManager.invoke(() =>
        {
            net.gameObject.SetActive(true);
            SceneManager.LoadScene("LobbyScene");
            soundMod.playMusic("music_menu", 1);
        }, 0.3f, 0);
    }

    public void update()
    {
        // InvokeManager is advanced here with the frame time, so every delayed call scheduled
        // through it depends on this update running.
        InvokeManager.update(Time.deltaTime);
        steam.update();
        if (!steam.isWork)
        {
            showSteamWarning();
        }
    }

    #region 檢查有無連接 steam
    void showSteamWarning()
    {
        WarningUI warn= ui.getUI<WarningUI>();
        // Prevents set and show from being called again every frame while the warning is already
        // visible.
        if(!warn.isShow)
        {
            warn.set(stringTable.get("ui_warning_no_steam"), 4, quit);
            warn.show();
        }
    }
    #endregion

    public void onGameStart()
    {
        foreach (var module in moduleList)
        {
            module._onGameStart();
        }
    }

    public void onGameEnd()
    {
        foreach (var module in moduleList)
        {
            module._onGameEnd();
        }
    }

    public void backToLobby()
    {
        ui.showInGameUI(false);
        lobbyModule.backToLobby();
    }

    public void drawGUI()
    {
        if(DebugModule.info.showInvokeList)
        {
            GUI.Label(new Rect(0, 0, 500, 500), "Invoke Count :" + InvokeManager.getInvokeEntryCount() + "\n" + InvokeManager.getInvokeEntrysInfo());
        }
    }

    public void setStringTable(string language)
    {
        // Mapping: tchinese loads table 0, english 1, schinese 2; any other value leaves the
        // previously loaded table in place with langIndex 0, and only names outside the four
        // listed log an error.
        int langIndex = 0;
        // Stored before the name is checked, so an unrecognized name is still recorded.
        this.language = language;
        if (language == "tchinese")
        {
            stringTable.setup(data.stringTableTxt[0].text);
            langIndex = 0;
        }
        else if (language == "english")
        {
            stringTable.setup(data.stringTableTxt[1].text);
            langIndex = 1;
        }
        else if (language == "japanese")
        {
        }
        else if (language == "schinese")
        {
            stringTable.setup(data.stringTableTxt[2].text);
            langIndex = 2;
        }
        else
        {
            Debug.LogError("wrong language : " + language);
        }

        // Every font entry gets the same index, e.g. english sets each one to 1.
        foreach (var obj in data.fontLangs)
        {
            obj.setLang(langIndex);
        }

        // ui is still null during the first call from awake, which runs before UIManager is found.
        if (ui)
        {
            ui.fillStr();
        }
        

        // Listeners run last, after strings and fonts are already updated.
        if (onLanguageChange != null)
        {
            onLanguageChange.Invoke();
        }
    }
}
