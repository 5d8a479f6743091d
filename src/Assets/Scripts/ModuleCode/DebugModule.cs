/*
 * Provides an in-game debug console and set of IMGUI debug windows, built on reflection over this
 * class's own methods. At start, registerCommand scans for methods carrying the nested attribute:
 * named ones fill a text-command table and a help string, and key-bound ones join a Ctrl+key
 * hotkey list. Typed console lines arrive through OnGUI on Return; onInput parses them into typed
 * arguments and invokes the matching method. update fires hotkeys and samples per-second call
 * rates recorded by addCall. Most toggles live in the static info object and are persisted with
 * info.save(). HandleLog forwards each distinct error once to a reporting URL.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using LitJson;

public class DebugModule : ModuleBase
{
    public static bool isShowFPS;
    public static bool isShowPing;

    /// <summary>
    /// Marks a method as a debug command. One constructor gives a typed command name and the other
    /// a hotkey, so a single attribute carries either a name or a key, never both. registerCommand
    /// fills in method after the scan.
    /// </summary>
    class DebugCommand : Attribute
    {
        public string cmd;
        public KeyCode key;
        public MethodInfo method;
        public string describe;

        public DebugCommand(string cmd, string describe = null)
        {
            this.cmd = cmd;
            this.describe = describe;
        }

        public DebugCommand(KeyCode key, string describe = null)
        {
            this.key = key;
            this.describe = describe;
        }
    }

    /// <summary>
    /// Maps a typed command name to its method. Filled once by registerCommand, then read only by
    /// onInput.
    /// </summary>
    Dictionary<string, MethodInfo> methodDic = new Dictionary<string, MethodInfo>();
    /// <summary>
    /// Attributes whose key is not KeyCode.None; keyboardDebug walks this list every frame it runs.
    /// </summary>
    List<DebugCommand> debugCmds = new List<DebugCommand>();
    /// <summary>
    /// Every submitted console line, including unknown commands, oldest first; OnGUI's up/down
    /// handling indexes into it.
    /// </summary>
    List<string> history = new List<string>();
    /// <summary>
    /// Error texts already reported, kept without the user prefix so the same error is sent only
    /// once per session.
    /// </summary>
    List<string> errorRecoder = new List<string>();

    DebugUI debugUI;
    int historyIndex;

    public static DebugTempInfo info = new DebugTempInfo();
    public static float delayAttackTime = 0f;

    /// <summary>
    /// Builds methodDic, debugCmds and helpText from instance methods, public or not. Only the
    /// first DebugCommand attribute on a method counts. Each help line looks like
    /// "setHeroExp(int,int) description", and a parameterless command reads "killSelf()
    /// description". Two methods that share a command name make Dictionary.Add throw, so names must
    /// be unique.
    /// </summary>
    void registerCommand()
    {
        MethodInfo[] methodInfos = GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        StringBuilder stringBuilder = new StringBuilder();
        foreach (MethodInfo method in methodInfos)
        {
            DebugCommand cmd = null;
            object[] attrs = method.GetCustomAttributes(typeof(DebugCommand), true);
            // GetCustomAttributes returns an empty array for unmarked methods, so those fall
            // through to the null check and are skipped.
            if (attrs.Length > 0)
            {
                cmd = attrs[0] as DebugCommand;
            }
            if (cmd == null)
            {
                continue;
            }
            cmd.method = method;
            // The key constructor leaves cmd null, so hotkey-only methods get no console entry and
            // no help line.
            if (!string.IsNullOrEmpty(cmd.cmd))
            {
                methodDic.Add(cmd.cmd, method);
                stringBuilder.Append(cmd.cmd);
                ParameterInfo[] paramInfos = method.GetParameters();
                if (paramInfos.Length == 0)
                {
                    stringBuilder.Append("()  ");
                }
                else
                {
                    stringBuilder.Append("(");
                    for (int i = 0; i < paramInfos.Length; i++)
                    {
                        // Only int and float get short names; every other type shows its CLR Name,
                        // e.g. "String".
                        Type type = paramInfos[i].ParameterType;
                        string typeName = null;
                        if (type == typeof(int))
                        {
                            typeName = "int";
                        }
                        else if (type == typeof(float))
                        {
                            typeName = "float";
                        }
                        else
                        {
                            typeName = type.Name;
                        }
                        stringBuilder.Append(typeName);
                        if (i < paramInfos.Length - 1)
                        {
                            stringBuilder.Append(",");
                        }
                    }
                    stringBuilder.Append(") ");
                }
                stringBuilder.Append(cmd.describe);
                stringBuilder.Append("\n");
                // Counts help lines; OnGUI uses it to size the scroll area at 15 pixels per line.
                helpTextLength++;
            }
            // The name constructor leaves key at its default, KeyCode.None, so only key-bound
            // commands reach the hotkey list.
            if (cmd.key != KeyCode.None)
            {
                debugCmds.Add(cmd);
            }
        }
        helpText = stringBuilder.ToString();
    }

    /// <summary>
    /// registerCommand must run before any input arrives, because onInput and keyboardDebug read
    /// only the tables it fills. The rest of the method lays out the three debug windows and builds
    /// the skill list shown in the item window.
    /// </summary>
    protected override void start()
    {
        base.start();
        registerCommand();
        info.load();

        ctrlWindow = new WindowRect();
        itemWindow = new WindowRect();
        mapWindow = new WindowRect();
        // The fold state of the control and item windows survives restarts through local save keys
        // that drawControlPanel and drawItemList write back.
        ctrlWindow.isUnfold = myApp.saveModule.readLocal<bool>("ctrlWindowUnfold", true);
        itemWindow.isUnfold = myApp.saveModule.readLocal<bool>("itemWindowUnfold", true);
        mapWindow.isUnfold = true;

        int row = 6;
        ctrlWindow.unfoldSize = new Vector2(600, 25 * row);
        ctrlWindow.align = WindowRect.Align.top;
        ctrlWindow.refresh();

        // A skill named as some entry's nextSkill is a follow-up in a chain, so it is gathered
        // here and dropped from skillList. Only skills that start a chain get a grant button.
        List<SkillDataGroup> allSkillList = data.skillDataContainer.list;
        List<string> disableSkill = new List<string>();
        skillList = new List<SkillDataGroup>(data.skillDataContainer.list);
        for (int i = 0; i < allSkillList.Count; i++)
        {
            SkillDataGroup group = allSkillList[i];
            for (int j = 0; j < group.dataArr.Length; j++)
            {
                SkillData sd = group.dataArr[j];
                if (!string.IsNullOrEmpty(sd.nextSkill) && !disableSkill.Contains(sd.nextSkill))
                {
                    disableSkill.Add(sd.nextSkill);
                }
            }
        }
        // Walks backwards so RemoveAt does not shift the entries still to be checked.
        for (int i = skillList.Count - 1; i >= 0; i--)
        {
            if (disableSkill.Contains(skillList[i].kindID))
            {
                skillList.RemoveAt(i);
            }
        }

        // One button column per itemListRow entries in each category. For example, with 20 items,
        // 5 equips and 33 skills at 16 per column, that is 2+1+3 = 6 columns, giving a width of
        // 6*44+20 = 284 and a height of 16*24+110 = 494.
        int columnCount = 0;
        columnCount += Mathf.CeilToInt((float)data.entityDataContainer.itemDataList.Count / itemListRow);
        columnCount += Mathf.CeilToInt((float)data.entityDataContainer.equipDataList.Count / itemListRow);
        columnCount += Mathf.CeilToInt((float)skillList.Count / itemListRow);
        itemWindow.unfoldSize = new Vector2(columnCount * 44 + 20, itemListRow * 24 + 110);
        itemWindow.align = WindowRect.Align.right;
        itemWindow.refresh();

        // The map window's rect is computed while unfolded, then the flag is cleared so OnGUI
        // hides it. Opening it later only sets isUnfold, so it reuses this full-size centred rect.
        row = 5;
        mapWindow.unfoldSize = new Vector2(555, row * 25);
        mapWindow.align = WindowRect.Align.center;
        mapWindow.refresh();
        mapWindow.isUnfold = false;
    }

    protected override void onGameStart()
    {
        base.onGameStart();
    }

    /// <summary>
    /// Runs hotkeys unless the app has lost focus, then samples call rates once per second of
    /// accumulated time.
    /// </summary>
    protected override void update()
    {
        base.update();
        // With key debug off, keyboardDebug runs only on a frame where F1 goes down. In practice
        // only Ctrl+F1 works then, plus any other bound key pressed in that same frame.
        if (!myApp.loseFocus)
        {
            if (info.canUseKeyDebug)
            {
                keyboardDebug();
            }
            else if (Input.GetKeyDown(KeyCode.F1))
            {
                keyboardDebug();
            }
        }
        // Subtracting 1 instead of resetting keeps the overshoot. For example, 1.03 becomes 0.03,
        // so windows stay about one second long on average.
        callTimer += Time.deltaTime;
        if (callTimer >= 1)
        {
            callTimer--;
            for (int i = 0; i < callList.Length; i++)
            {
                List<CallEntry> entryList = callList[i];

                if (entryList != null)
                {
                    for (int j = 0; j < entryList.Count; j++)
                    {
                        CallEntry entry = entryList[j];
                        // maxCPS holds the highest per-second count seen. A warning is queued only
                        // when an entry first climbs past 40 calls per second from below 40, and
                        // the three named calls are excluded.
                        if (entry.cps > entry.maxCPS)
                        {
                            if (entry.maxCPS < 40 && entry.cps > 40 &&
                                entry.name != "Bullet._setElement" &&
                                entry.name != "ThornMinion._hurt" &&
                                entry.name != "ThornMinion._dead")
                            {
                                callWarning.Add(entry);
                            }
                            entry.maxCPS = entry.cps;
                        }
                        // Clearing cps every window makes it mean "calls during the last second".
                        entry.cps = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A command fires only when Ctrl is held and its key goes down this frame. Methods are invoked
    /// with no arguments, so key-bound commands must be parameterless.
    /// </summary>
    void keyboardDebug()
    {
        foreach (DebugCommand cmd in debugCmds)
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                if (Input.GetKeyDown(cmd.key))
                {
                    cmd.method.Invoke(this, null);
                }
            }
        }
    }

    /// <summary>
    /// Splits the line on single spaces into a command name and string arguments, then converts the
    /// arguments to the method's parameter types. Parsing stops with a logged error, and the method
    /// is not called, when an int or float argument fails to parse or a parameter type is
    /// unsupported.
    /// </summary>
    void onInput(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        string[] strArray = str.Split(' ');
        if (strArray.Length == 0)
        {
            return;
        }
        string cmd = strArray[0];
        // Holds the tokens after the command name. Consecutive spaces produce empty tokens, which
        // count as missing arguments.
        string[] paramArray = new string[strArray.Length - 1];

        for (int i = 1; i < strArray.Length; i++)
        {
            paramArray[i - 1] = strArray[i];
        }

        // The line is stored before lookup, so typos can also be recalled and edited. Setting
        // historyIndex to Count means the next "up" shows this line.
        history.Add(str);
        historyIndex = history.Count;
        MethodInfo method;
        if (methodDic.TryGetValue(cmd, out method))
        {
            ParameterInfo[] paramInfos = method.GetParameters();
            // A method with a single params parameter receives the raw token array unchanged, so
            // that parameter must accept string[].
            if (paramInfos.Length == 1 && Attribute.IsDefined(paramInfos[0], typeof(ParamArrayAttribute)))
            {
                method.Invoke(this, new object[] { paramArray });
            }
            else
            {
                // Fits the tokens to the parameter count: extra tokens are dropped and missing
                // ones become null. For example, "setHeroExp 2 300" gives objArray {2, 300}.
                Array.Resize<string>(ref paramArray, paramInfos.Length);
                object[] objArray = new object[paramInfos.Length];
                for (int i = 0; i < paramInfos.Length; i++)
                {
                    ParameterInfo paramInfo = paramInfos[i];
                    // An optional parameter with a missing or empty token uses its declared
                    // default.
                    if (paramInfo.IsOptional && string.IsNullOrEmpty(paramArray[i]))
                    {
                        objArray[i] = paramInfo.DefaultValue;
                    }
                    else if (paramInfo.ParameterType == typeof(string))
                    {
                        objArray[i] = paramArray[i];
                    }
                    else if (paramInfo.ParameterType == typeof(int))
                    {
                        try
                        {
                            objArray[i] = int.Parse(paramArray[i]);
                        }
                        catch (System.FormatException)
                        {
                            Debug.LogError(string.Format("指令{0}參數{1}無法轉成int", cmd, paramArray[i]));
                            return;
                        }
                    }
                    else if (paramInfo.ParameterType == typeof(float))
                    {
                        try
                        {
                            objArray[i] = float.Parse(paramArray[i]);
                        }
                        catch (System.FormatException)
                        {
                            Debug.LogError(string.Format("指令{0}參數{1}無法轉成float", cmd, paramArray[i]));
                            return;
                        }
                    }
                    else
                    {
                        Debug.Log(string.Format("指令函式{0}第{1}個參數{2}無法轉換類型！", method.Name, i, paramInfo.ParameterType));
                        return;
                    }
                }
                method.Invoke(this, objArray);
            }
        }
        else
        {
            Debug.Log(string.Format("找不到指令{0}！", cmd));
        }
    }

    #region for debug
    private WindowRect ctrlWindow;
    private WindowRect itemWindow;
    private WindowRect mapWindow;
    private List<SkillDataGroup> skillList;
    private int itemListRow = 16;

    /// <summary>
    /// One counted call site, identified by name. CompareTo compares other against this, so
    /// List.Sort orders entries by count, highest first.
    /// </summary>
    class CallEntry : IComparable<CallEntry>
    {
        public string name;
        public int count;
        public int maxCPS;
        public int cps;

        public int CompareTo(CallEntry other)
        {
            return other.count.CompareTo(count);
        }
    }

    /// <summary>
    /// Ten independent call-count groups, each created on first use. The group index passed to
    /// addCall must be 0 to 9.
    /// </summary>
    List<CallEntry>[] callList = new List<CallEntry>[10];
    /// <summary>
    /// Entries that crossed 40 calls per second, filled in update and emptied by clearCall.
    /// </summary>
    List<CallEntry> callWarning = new List<CallEntry>();

    /// <summary>
    /// Increments both the lifetime count and the current-second cps for funcName in the given
    /// group, adding an entry with 1 and 1 if the name is new. Every call re-sorts the list, so
    /// OnGUI can print it busiest first without sorting.
    /// </summary>
    public void addCall(string funcName, int group)
    {
        List<CallEntry> entryList;
        if (callList[group] == null)
        {
            entryList = new List<CallEntry>();
            callList[group] = entryList;
        }
        else
        {
            entryList = callList[group];
        }

        for (int i = 0; i < entryList.Count; i++)
        {
            if (entryList[i].name == funcName)
            {
                entryList[i].count++;
                entryList[i].cps++;
                entryList.Sort();
                return;
            }
        }

        CallEntry newEntry = new CallEntry();
        newEntry.name = funcName;
        newEntry.count = 1;
        newEntry.cps = 1;
        entryList.Add(newEntry);
        entryList.Sort();
    }

    protected override void onGameEnd()
    {
        base.onGameEnd();
        clearCall();
    }

    /// <summary>
    /// Empties each existing group list but keeps the list objects, so later addCall calls reuse
    /// them.
    /// </summary>
    public void clearCall()
    {
        for (int i = 0; i < callList.Length; i++)
        {
            List<CallEntry> entryList = callList[i];
            if (entryList == null)
            {
                continue;
            }
            entryList.Clear();
        }
        callWarning.Clear();
    }
    #endregion

    #region commands
    [DebugCommand("killSelf", "自殺")]
    void killSelf()
    {
        // hp is set to zero before dead() is called, so the death happens with the player's health
        // already at zero.
        myGame.player.hp = 0;
        myGame.player.dead();
    }

    [DebugCommand("killOthers", "殺死其他玩家")]
    void killOthers()
    {
        for (int i = 0; i < myGame.playerInfos.Length; i++)
        {
            // The local player is skipped so only other players' entities are killed.
            if (myGame.playerInfos[i].ent == myGame.player)
            {
                continue;
            }
            myGame.playerInfos[i].ent.hp = 0;
            myGame.playerInfos[i].ent.dead();
        }
    }

    [DebugCommand("tip", "提示")]
    void tip()
    {
        TutorUI ui = this.ui.getUI<TutorUI>();
        ui.resetTriggerTip();
        ui.triggerTip();
    }

    [DebugCommand("fly", "隨意變換位置")]
    void fly()
    {
        myGame.player.flyToSafePos(false);
    }

    [DebugCommand("fix", "解決玩家動作卡死問題")]
    void fix()
    {
        myGame.player.fix();
    }

    [DebugCommand("hurtSelf", "攻擊自己")]
    void hurtSelf()
    {
        Debug.Log("hurtSelf");
        AttackInfo info = new AttackInfo();
        info.damage = 50;
        info.hurtTime = 1;
        myGame.player.hurt(info);
    }

    /// <summary>
    /// Console form: "setPlayerExp level exp". Both values are parsed as int by onInput.
    /// </summary>
    [DebugCommand("setPlayerExp", "設定冒險者歷練(level,exp)")]
    void setPlayerLevelExp(int level, int exp)
    {
        myApp.playerAccount.setPlayerLevel(level, exp);
    }

    [DebugCommand("setHeroExp", "設定英雄熟練(index,exp)")]
    void setHeroExp(int heroIndex, int exp)
    {
        myApp.playerAccount.setHeroExp(heroIndex, exp);
    }

    [DebugCommand("bossTime", "下一關必定BOSS")]
    void bossTime()
    {
        myGame.ruleModule.bossRate = 1;
    }

    [DebugCommand("setHeroValue")]
    void setHeroValue(int value)
    {
        myGame.player.setHeroValue(value);
    }

    [DebugCommand("setSp")]
    void setSp(float value)
    {
        myGame.player.debug_setValue(2, value);
    }

    [DebugCommand("setMoney")]
    void setMoney(int value)
    {
        myGame.player.setMoney(value);
    }

    [DebugCommand("showFPS")]
    void showFPS()
    {
        isShowFPS = !isShowFPS;
    }

    [DebugCommand("showPing")]
    void showPing()
    {
        isShowPing = !isShowPing;
    }

    [DebugCommand("showControlPanel", "顯示控制面板")]
    void showQuickStart()
    {
        info.showControlPanel = !info.showControlPanel;
        info.save();
    }

    /// <summary>
    /// An index from 0 to 9 selects the group to display and stores it locally. Any other number,
    /// such as -1, hides the call-count overlay.
    /// </summary>
    [DebugCommand("showCallCount", "顯示呼叫次數")]
    void showCallCount(int index)
    {
        if (index >= 0 && index < callList.Length)
        {
            callListIndex = index;
            save.writeLocal("callCountIndex", callListIndex);
            info.showCallCount = true;
        }
        else
        {
            info.showCallCount = false;
        }
        info.save();
    }

    [DebugCommand("showFinalInfo", "顯示結算相關參數")]
    void showFinalInfo()
    {
        info.showFinalPlayerInfo = !info.showFinalPlayerInfo;
        info.save();
    }

    /// <summary>
    /// Starts rebinding at the first key. onSetKeyDone advances through the rest on each key-set
    /// event.
    /// </summary>
    [DebugCommand("setKey", "設定按鍵")]
    void setKey()
    {
        myApp.input.onKeySetChange += onSetKeyDone;
        myApp.input.rebinding = true;
        myApp.input.rebindIndex = 0;
    }

    [DebugCommand("refund")]
    void refund(string id)
    {
        steam.purchase.refundTxn(id);
    }

    [DebugCommand("showUI")]
    void showUI(string _ui)
    {
        // Type.GetType with a bare name looks only in the calling assembly and the core library,
        // so the console argument must be a type name that resolves there.
        Type type = Type.GetType(_ui);
        ui.getUI(type).show();
    }
    [DebugCommand("hideUI")]
    void hideUI(string _ui)
    {
        Type type = Type.GetType(_ui);
        ui.getUI(type).hide();
    }

    [DebugCommand("keyDebug")]
    void keyDebug()
    {
        info.canUseKeyDebug = !info.canUseKeyDebug;
    }

    /// <summary>
    /// Moves to the next rebind key on each change. After the last key it unsubscribes and saves
    /// the bindings; otherwise it turns rebinding back on for the next key.
    /// </summary>
    void onSetKeyDone()
    {
        myApp.input.rebindIndex++;
        if (myApp.input.rebindIndex >= myApp.input.rebindKeys.Count)
        {
            myApp.input.onKeySetChange -= onSetKeyDone;
            myApp.input.saveKey();
        }
        else
        {
            myApp.input.rebinding = true;
        }
    }
    #endregion

    #region keyboard
    /// <summary>
    /// Ctrl+F1 toggles the console field. Opening it sets a flag that OnGUI uses to move keyboard
    /// focus into the field on its next pass.
    /// </summary>
    [DebugCommand(KeyCode.F1, "顯示Debug輸入框")]
    void showDebugUI()
    {
        showDebugInput = !showDebugInput;
        if (showDebugInput)
        {
            grabDebugInputFocus = true;
        }
    }

    /// <summary>
    /// Each press changes the camera scale by 0.2 and calls refresh so the new scale takes effect.
    /// </summary>
    [DebugCommand(KeyCode.KeypadPlus, "放大")]
    void zoomIn()
    {
        CamController cam = Camera.main.GetComponent<CamController>();
        cam.scale += 0.2f;
        cam.refresh();
    }

    [DebugCommand(KeyCode.KeypadMinus, "縮小")]
    void zoomOut()
    {
        CamController cam = Camera.main.GetComponent<CamController>();
        cam.scale -= 0.2f;
        cam.refresh();
    }

    #region 攻擊流暢
    /// <summary>
    /// Keypad 0 to 3 set the shared delayAttackTime to 0, 0.1, 0.2 and 0.3 seconds.
    /// </summary>
    [DebugCommand(KeyCode.Keypad0, "aa0")]
    void aa0()
    {
        delayAttackTime = 0;
    }

    [DebugCommand(KeyCode.Keypad1, "aa1")]
    void aa1()
    {
        delayAttackTime = 0.1f;
    }

    [DebugCommand(KeyCode.Keypad2, "aa0")]
    void aa2()
    {
        delayAttackTime = 0.2f;
    }

    [DebugCommand(KeyCode.Keypad3, "aa3")]
    void aa3()
    {
        delayAttackTime = 0.3f;
    }
    #endregion

    /// <summary>
    /// Sets the entity info mode to 2 in DEBUG builds and to 0 otherwise.
    /// </summary>
    [DebugCommand(KeyCode.F3)]
    void showEntInfo()
    {
        EntityView.showInfoMode = MyGame.DEBUG ? 2 : 0;
    }

    /// <summary>
    /// Applies a one-damage hit to the local player, with upward knockback of 0.5 and level-0
    /// "prisoner_hit" skill data.
    /// </summary>
    [DebugCommand(KeyCode.V)]
    void test_hit()
    {
        AttackInfo info = new AttackInfo();
        info.damage = 1;
        info.attackBackPower = 0.5f;
        info.attackDir = Vector2.up;
        info.skill = data.getSkillData("prisoner_hit",0);
        myGame.player.hurt(info);
    }
    #endregion

    #region GUI
    /// <summary>
    /// Console visibility flag, toggled by showDebugInput and cleared after Return submits a line.
    /// </summary>
    private bool showDebugInput;
    /// <summary>
    /// One-shot request consumed by OnGUI, which moves focus into the console field and then clears
    /// it.
    /// </summary>
    private bool grabDebugInputFocus;
    private Vector2 scrollPos;

    private int helpTextLength;
    private string helpText;

    /// <summary>
    /// Which call-count group OnGUI prints; set by showCallCount.
    /// </summary>
    private int callListIndex;
    /// <summary>
    /// Seconds accumulated since the last rate sample in update.
    /// </summary>
    private float callTimer;

    /// <summary>
    /// When not empty, this text is drawn over the whole screen every OnGUI pass.
    /// </summary>
    public static string debugText;

    string inputText = string.Empty;
    /// <summary>
    /// Immediate-mode pass that draws the toggled windows, the call-count overlay, the console with
    /// its history keys and the version label. Window ids 0, 1 and 2 must stay distinct, or Unity
    /// would treat the windows as one.
    /// </summary>
    void OnGUI()
    {
        if (info.showControlPanel)
        {
            ctrlWindow.rect = GUI.Window(0, ctrlWindow.rect, drawControlPanel, "控制台");
        }
        if (info.showAllItem)
        {
            itemWindow.rect = GUI.Window(1, itemWindow.rect, drawItemList, "全道具");
        }
        if (mapWindow.isUnfold)
        {
            mapWindow.rect = GUI.Window(2, mapWindow.rect, drawMapList, "關卡");
        }

        // The group list is already sorted by addCall, so the overlay reads busiest call first in
        // a 200-pixel column.
        if (info.showCallCount)
        {
            StringBuilder sb = new StringBuilder();
            if (callList[callListIndex] != null)
            {
                for (int i = 0; i < callList[callListIndex].Count; i++)
                {
                    CallEntry entry = callList[callListIndex][i];
                    sb.Append(entry.name);
                    sb.Append(" ");
                    sb.Append(entry.count + " ");
                }
            }
            // GUI.skin styles are shared objects, so this alignment change also affects every
            // TextArea drawn later.
            GUIStyle label = GUI.skin.GetStyle("TextArea");
            label.alignment = TextAnchor.UpperLeft;
            GUI.Label(new Rect(0, 0, 200, Screen.height), sb.ToString(), label);
        }

        // Keys are checked before the TextField is drawn, so Return submits the text from the
        // previous pass. For example, with history [a, b] and index 2, "up" shows b, then a, and
        // stops at a; "down" from a shows b, then empty text at index 2.
        if (GUI.GetNameOfFocusedControl() == "DebugInput")
        {
            if (Event.current.Equals(Event.KeyboardEvent("up")))
            {
                historyIndex--;
                if (historyIndex < 0)
                {
                    historyIndex = 0;
                }
                if (historyIndex > history.Count)
                {
                    historyIndex = history.Count;
                }
                if (historyIndex < history.Count)
                {
                    inputText = history[historyIndex];
                }
                else
                {
                    inputText = string.Empty;
                }
            }
            else if (Event.current.Equals(Event.KeyboardEvent("down")))
            {
                historyIndex++;
                if (historyIndex < 0)
                {
                    historyIndex = 0;
                }
                if (historyIndex > history.Count)
                {
                    historyIndex = history.Count;
                }
                if (historyIndex < history.Count)
                {
                    inputText = history[historyIndex];
                }
                else
                {
                    inputText = string.Empty;
                }
            }
            else if (Event.current.Equals(Event.KeyboardEvent("return")))
            {
                // Submitting also clears and hides the field, so each command needs the console
                // reopened.
                onInput(inputText);
                inputText = string.Empty;
                showDebugInput = false;
            }
        }
        // FocusControl works by name; the name is assigned just below through SetNextControlName,
        // before the field is drawn.
        if (grabDebugInputFocus)
        {
            GUI.FocusControl("DebugInput");
            grabDebugInputFocus = false;
        }
        if (showDebugInput)
        {
            GUI.SetNextControlName("DebugInput");
            inputText = GUI.TextField(new Rect(10, 10, 140, 20), inputText);
            if (info.showDebugHelp)
            {
                // The help view is 360 pixels wide with content height of 15 pixels per help line
                // plus 4. For example, 30 commands give 454 pixels, which scrolls inside the fixed
                // 360-pixel-tall viewport.
                int width = 6 * 60;
                int height = helpTextLength * 15 + 4;
                Rect textArea = new Rect(0, 0, width, height);
                scrollPos = GUI.BeginScrollView(new Rect(12, 32, width + 40, 360), scrollPos, textArea);
                GUIStyle label = GUI.skin.GetStyle("TextArea");
                label.alignment = TextAnchor.UpperLeft;
                GUI.Label(textArea, helpText, label);
                GUI.EndScrollView();
            }
        }

        if (!string.IsNullOrEmpty(debugText))
        {
            GUI.color = Color.white;
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height), debugText);
        }

        // Draws the game version in the lower-right corner in translucent grey. Debug builds move
        // the label further left.
        Color color = Color.gray;
        color.a = 0.8f;
        GUI.color = color;
        GUIStyle style = GUI.skin.GetStyle("Label");
        style.alignment = TextAnchor.LowerRight;
		int verX;
		if (Debug.isDebugBuild) {
			verX = Screen.width - 310;
		}
		else
		{
			verX = Screen.width - 200;
		}
        GUI.Label(new Rect(verX, Screen.height - 44, 190, 40), "v" + myApp.gameVersion);
        // Restores the colour and the shared Label alignment so later GUI code sees the defaults
        // again.
        GUI.color = Color.white;
        style.alignment = TextAnchor.UpperLeft;
    }

    /// <summary>
    /// Control panel window body, laid out as rows of buttons. Highlighted (yellow) buttons mark
    /// the active choice. Most toggles flip a field on info and save it at once.
    /// </summary>
    void drawControlPanel(int windowID)
    {
        // ent stays null outside a game, so buttons that use ent or myGame need a running game to
        // act.
        Player ent = null;
        if (myGame && myGame.player)
        {
            ent = myGame.player;
        }
        // The fold button sits 40 pixels from the right edge. Toggling it recomputes the rect
        // through refresh and stores the state for the next start.
        if (GUI.Button(new Rect(ctrlWindow.rect.width - 40, 2, 38, 16), ctrlWindow.isUnfold ? "▲" : "▼"))
        {
            ctrlWindow.isUnfold = !ctrlWindow.isUnfold;
            ctrlWindow.refresh();
            myApp.saveModule.writeLocal("ctrlWindowUnfold", ctrlWindow.isUnfold);
        }

        GUILayout.BeginHorizontal();
        GUILayout.Label("角色");
        // Labels are indexed by hero slot, so this array needs at least as many entries as
        // heroDataArr. The extra button sets -1, shown as the random choice.
        string[] heroIndexTexts = new string[] { "囚", "獸", "奸", "章", "武", "弓", "狼", "刺", "貓", "巫", "騎", "機" };
        int heroIndex = myApp.playerAccount.heroIndex;
        GUI.contentColor = heroIndex == -1 ? Color.yellow : Color.white;
        if (GUILayout.Button("隨"))
        {
            heroIndex = -1;
            myApp.playerAccount.setPreferHeroIndex(heroIndex);
        }
        GUI.contentColor = Color.white;
        HeroData[] heroDataArr = data.heroDataContainer.dataArr;
        for (int i = 0; i < heroDataArr.Length; i++)
        {
            GUI.contentColor = heroIndex == i ? Color.yellow : Color.white;
            if (GUILayout.Button(heroIndexTexts[i]))
            {
                heroIndex = i;
                myApp.playerAccount.setPreferHeroIndex(heroIndex);
            }
            GUI.contentColor = Color.white;
        }

        GUILayout.Space(5);
        GUI.contentColor = info.isRobot ? Color.yellow : Color.white;
        if (GUILayout.Button("當電腦"))
        {
            info.isRobot = !info.isRobot;
            if (myGame && myGame.player)
            {
                myGame.player.isRobot = info.isRobot;
            }
            info.save();
        }
        GUI.contentColor = Color.white;
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("關數");
        // The lobby stores a 0-based round count, while the buttons show 1 to 4. For example,
        // pressing "3" stores 2 and writes it to the "lobby_roundCount" save key.
        int roundCount = myApp.lobbyModule.roundCount + 1;
        for (int i = 1; i < 5; i++)
        {
            GUI.contentColor = roundCount == i ? Color.yellow : Color.white;
            if (GUILayout.Button(i + string.Empty))
            {
                roundCount = i;
                myApp.lobbyModule.roundCount = i - 1;
                myApp.saveModule.writeLocal("lobby_roundCount", myApp.lobbyModule.roundCount);
            }
            GUI.contentColor = Color.white;
        }
        // The next level is shown only when the rule module has a level schedule. "換關" opens the
        // map window to choose a different one.
        int nextLevelIndex = -1;
        if (myGame)
        {
            byte[] levelSchedule = myGame.ruleModule.levelSchedule;
            if (levelSchedule != null)
            {
                nextLevelIndex = myGame.ruleModule.nextLevelIndex;
            }
        }
        if (nextLevelIndex >= 0)
        {
            GUILayout.Label("下一關" + nextLevelIndex);
            if (myGame && GUILayout.Button("換關"))
            {
                mapWindow.isUnfold = true;
            }
        }
        GUILayout.Label("速度");
        float[] timeScaleArr = new float[] { 0.5f, 1, 2, 4, 8 };
        for (int i = 0; i < timeScaleArr.Length; i++)
        {
            // The highlight uses exact float equality, so a time scale set from outside this list
            // (for example by timeScaleDash) highlights no button.
            GUI.contentColor = Time.timeScale == timeScaleArr[i] ? Color.yellow : Color.white;
            if (GUILayout.Button(timeScaleArr[i] + string.Empty))
            {
                Time.timeScale = timeScaleArr[i];
                if (myApp.lobbyModule.myClientPlayer != null)
                {
                    myApp.lobbyModule.myClientPlayer.setTimeScale(Time.timeScale);
                }
            }
            GUI.contentColor = Color.white;
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("其他");
        // Ends the market phase, then briefly runs time at 4x for 2 units of invoke delay.
        if (GUILayout.Button("開始"))
        {
            myGame.ruleModule.onMarketDone();
            timeScaleDash(4, 2);
        }
        if (GUILayout.Button("結束"))
        {
            // Ends the round at 4x speed. On the server, after a 4.6 delay, the player is flown to
            // a randomly picked Door entity if the world has any.
            timeScaleDash(4, 4);
            myGame.ruleModule.roundEnd(ent, 0);
            if (isServer)
            {
                invoke(delegate () {
                    List<Door> list = myGame.world.getEntitys<Door>();
                    if (list.Count > 0)
                    {
                        myGame.player.flyTo(list[MyUtility.random(0, list.Count)].pos, false);
                    }
                }, 4.6f);
            }
        }
        if (GUILayout.Button("自殺"))
        {
            killSelf();
        }
        GUI.contentColor = info.dontHitMe ? Color.yellow : Color.white;
        if (GUILayout.Button("不要打"))
        {
            info.dontHitMe = !info.dontHitMe;
            info.save();
        }
        GUI.contentColor = Color.white;
        if (GUILayout.Button("給錢"))
        {
            myGame.player.addMoney(10000, false);
        }
        // The NCNC state is read from the live player each pass and written back through setNCNC,
        // so there is nothing to toggle without a player.
        bool ncnc = ent ? ent.ncnc : false;
        GUI.contentColor = ncnc ? Color.yellow : Color.white;
        if (GUILayout.Button("NCNC"))
        {
            ncnc = !ncnc;
            if (ent)
            {
                ent.setNCNC(ncnc);
            }
            info.save();
        }
        GUI.contentColor = Color.white;
        GUI.contentColor = info.allHero ? Color.yellow : Color.white;
        if (GUILayout.Button("全角"))
        {
            info.allHero = !info.allHero;
            info.save();
            HeroPickUI heroPickUI = ui.getUI<HeroPickUI>();
            heroPickUI.refreshHeroSlots();
        }
        GUI.contentColor = Color.white;
        GUI.contentColor = info.superPower ? Color.yellow : Color.white;
        if (GUILayout.Button("超強"))
        {
            info.superPower = !info.superPower;
            info.save();
        }
        GUI.contentColor = Color.white;
        GUI.contentColor = info.notip ? Color.yellow : Color.white;
        if (GUILayout.Button("無提示"))
        {
            QuestTipUI questTipUI = ui.getUI<QuestTipUI>();
            if (questTipUI != null)
            {
                questTipUI.clearTip();
            }

            info.notip = !info.notip;
            info.save();
        }
        GUI.contentColor = Color.white;
        GUI.contentColor = info.showAllRoom ? Color.yellow : Color.white;
        if (GUILayout.Button("allRoom"))
        {
            info.showAllRoom = !info.showAllRoom;
            info.save();
        }
        GUI.contentColor = Color.white;
        GUI.contentColor = info.showAllItem ? Color.yellow : Color.white;
        if (GUILayout.Button("全道具"))
        {
            info.showAllItem = !info.showAllItem;
            info.save();
        }
        GUI.contentColor = Color.white;
        if (GUILayout.Button("清存檔"))
        {
            steam.storage.clearAll();
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("第一次"))
        {
            steam.storage.clear("isFirstGame");
            steam.storage.clear("userName");
            myApp.playerAccount.resetPlayerExp();
        }
        GUI.contentColor = info.canUseKeyDebug ? Color.yellow : Color.white;
        if (GUILayout.Button("key"))
        {
            info.canUseKeyDebug = !info.canUseKeyDebug;
        }
        GUI.contentColor = Color.white;
        GUI.contentColor = info.showNetGUI ? Color.yellow : Color.white;
        if (GUILayout.Button("nHUD"))
        {
            info.showNetGUI = !info.showNetGUI;
            myApp.net.showGUI(info.showNetGUI);
        }
        GUI.contentColor = Color.white;
        if (GUILayout.Button("繁"))
        {
            myApp.setStringTable("tchinese");
        }
        if (GUILayout.Button("簡"))
        {
            myApp.setStringTable("schinese");
        }
        if (GUILayout.Button("英"))
        {
            myApp.setStringTable("english");
        }

        // Cycles the lobby distance filter 0 to 3 and back to 0 on each press. The button label
        // names the current value.
        int distanceFilter = myApp.lobbyModule.distanceFilter;
        string text = string.Empty;
        if (distanceFilter == 0) { text = "close"; }
        if (distanceFilter == 1) { text = "default"; }
        if (distanceFilter == 2) { text = "far"; }
        if (distanceFilter == 3) { text = "worldwide"; }
        if (GUILayout.Button(text))
        {
            distanceFilter++;
            if (distanceFilter > 3)
            {
                distanceFilter = 0;
            }
            myApp.lobbyModule.distanceFilter = distanceFilter;
        }

        GUI.contentColor = info.showTestRoom ? Color.yellow : Color.white;
        if (GUILayout.Button("隱藏房"))
        {
            info.showTestRoom = !info.showTestRoom;
            info.save();
        }
        GUI.contentColor = Color.white;
        GUI.contentColor = info.skipCountdown ? Color.yellow : Color.white;
        if (GUILayout.Button("無倒數"))
        {
            info.skipCountdown = !info.skipCountdown;
            info.save();
        }
        GUI.contentColor = Color.white;
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Giz");
        GUI.contentColor = info.showGrid ? Color.yellow : Color.white;
        if (GUILayout.Button("網格"))
        {
            info.showGrid = !info.showGrid;
            info.save();
        }
        GUI.contentColor = Color.white;
        GUI.contentColor = info.showGridBuilding ? Color.yellow : Color.white;
        if (GUILayout.Button("障礙"))
        {
            info.showGridBuilding = !info.showGridBuilding;
            info.save();
        }
        GUI.contentColor = Color.white;
        GUI.contentColor = info.showPathFinding ? Color.yellow : Color.white;
        if (GUILayout.Button("尋路"))
        {
            info.showPathFinding = !info.showPathFinding;
            info.save();
        }
        GUI.contentColor = Color.white;
        GUI.contentColor = info.showEntInfo ? Color.yellow : Color.white;
        if (GUILayout.Button("元件"))
        {
            info.showEntInfo = !info.showEntInfo;
            info.save();
        }
        GUI.contentColor = Color.white;
        GUI.contentColor = info.showInvokeList ? Color.yellow : Color.white;
        if (GUILayout.Button("invoke"))
        {
            info.showInvokeList = !info.showInvokeList;
            info.save();
        }
        GUI.contentColor = Color.white;
        GUI.contentColor = info.showWorld ? Color.yellow : Color.white;
        if (GUILayout.Button("world"))
        {
            info.showWorld = !info.showWorld;
            info.save();
        }
        GUI.contentColor = Color.white;
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Logs one tab-separated line per purchase record, with order id, item id and status.
    /// </summary>
    void onGetReport(SteamPurchase.BuyInfo[] buyInfoArr)
    {
        string text = string.Empty;
        for (int i = 0; i < buyInfoArr.Length; i++)
        {
            SteamPurchase.BuyInfo info = buyInfoArr[i];
            text += string.Format("orderid:{0}\titemid:{1}\tstate:{2}\n", info.orderid, info.itemid, info.status);
        }
        Debug.Log(text);
    }

    /// <summary>
    /// Raises Time.timeScale to timeScale for the given delay, then restores the value saved at the
    /// start. For example, going from 1 to 4 and back to 1. It does nothing when the current scale
    /// is already at least timeScale.
    /// </summary>
    void timeScaleDash(float timeScale, float time)
    {
        float originTimeScale = Time.timeScale;
        if (originTimeScale < timeScale)
        {
            Time.timeScale = timeScale;
            invoke(delegate () {
                Time.timeScale = originTimeScale;
            }, time);
        }
    }

    /// <summary>
    /// info.roundCount is 1-based while the lobby field is 0-based, hence the minus one.
    /// </summary>
    void setupGameDebugInfo()
    {
        myApp.lobbyModule.roundCount = info.roundCount - 1;
    }

    /// <summary>
    /// Grant window with three groups of buttons: items, equips and skills. Each group breaks into
    /// columns every itemListRow buttons. A button shows the debug texture if there is one,
    /// otherwise the kind id, and uses the kind id as tooltip.
    /// </summary>
    void drawItemList(int windowID)
    {
        if (GUI.Button(new Rect(itemWindow.rect.width - 40, 2, 38, 16), itemWindow.isUnfold ? "▲" : "▼"))
        {
            itemWindow.isUnfold = !itemWindow.isUnfold;
            itemWindow.refresh();
            myApp.saveModule.writeLocal("itemWindowUnfold", itemWindow.isUnfold);
        }
        if (GUILayout.Button("清空道具"))
        {
            myGame.player.storage.clear();
            myGame.player.equipBody.clear();
        }

        GUIContent content;
        // Fixed 40-wide buttons; start's width estimate of 44 per column assumes this size.
        GUILayoutOption[] optArr = new GUILayoutOption[]{ GUILayout.Width(40),GUILayout.Height(WindowRect.foldSize.y)};
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        GUILayout.Label("道具");
        List<ItemData> itemDataList = data.entityDataContainer.itemDataList;
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        for (int i = 0; i < itemDataList.Count; i++)
        {
            if (itemDataList[i]._debugTexture != null)
            {
                content = new GUIContent(itemDataList[i]._debugTexture, itemDataList[i].kindID);
            }
            else
            {
                content = new GUIContent(itemDataList[i].kindID, itemDataList[i].kindID);
            }
            // The good is registered in storeGoodContainer before buy, since the purchase refers
            // to it by id.
            if (GUILayout.Button(content, optArr))
            {
                StoreGood good = new StoreGood();
                good.goodType = StoreGoodType.item;
                good.id = itemDataList[i].kindID;
                data.storeGoodContainer.addGood(good);
                myGame.player.buy(good,false);
            }
            // After every itemListRow buttons the current column is closed and a new one opened.
            // For example, with 16 rows, indexes 15 and 31 end columns.
            if (i > 0 && (i + 1) % itemListRow == 0)
            {
                GUILayout.EndVertical();
                GUILayout.BeginVertical();
            }
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();

        GUILayout.BeginVertical();
        GUILayout.Label("裝備");
        List<EquipData> equipDataList = data.entityDataContainer.equipDataList;
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        for (int i = 0; i < equipDataList.Count; i++)
        {
            if (equipDataList[i]._debugTexture != null)
            {
                content = new GUIContent(equipDataList[i]._debugTexture, equipDataList[i].kindID);
            }
            else
            {
                content = new GUIContent(equipDataList[i].kindID, equipDataList[i].kindID);
            }
            if (GUILayout.Button(content, optArr))
            {
                StoreGood good = new StoreGood();
                good.goodType = StoreGoodType.equip;
                good.id = equipDataList[i].kindID;
                data.storeGoodContainer.addGood(good);

                // An equip the player already owns is upgraded instead of bought again. Skills
                // below follow the same rule through getScroll.
                if (myGame.player.equipBody.getEquip(good.id) != null)
                {
                    myGame.player.upgrade(good, true);
                }else
                {
                    myGame.player.buy(good, true);
                }
            }
            if (i > 0 && (i + 1) % itemListRow == 0)
            {
                GUILayout.EndVertical();
                GUILayout.BeginVertical();
            }
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();

        GUILayout.BeginVertical();
        GUILayout.Label("技能");
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i]._debugTexture != null)
            {
                content = new GUIContent(skillList[i]._debugTexture, skillList[i].kindID);
            }
            else
            {
                content = new GUIContent(skillList[i].kindID, skillList[i].kindID);
            }
            if (GUILayout.Button(content, optArr))
            {
                StoreGood good = new StoreGood();
                good.goodType = StoreGoodType.scroll;
                good.id = skillList[i].kindID;
                data.storeGoodContainer.addGood(good);
                if (myGame.player.equipBody.getScroll(good.id) != null)
                {
                    myGame.player.upgrade(good, true);
                }
                else
                {
                    myGame.player.buy(good, true);
                }
            }
            if (i > 0 && (i + 1) % itemListRow == 0)
            {
                GUILayout.EndVertical();
                GUILayout.BeginVertical();
            }
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        // Shows the localized text of the hovered button's tooltip, which is its kind id.
        GUILayout.Label(getStr(GUI.tooltip));
        // DragWindow comes last so the buttons above get their clicks first and the remaining area
        // drags the window.
        GUI.DragWindow();
    }

    /// <summary>
    /// One button per map level plus a final button that sends 255. Pressing any button sets the
    /// next level, when a game exists, and closes the window. For example, 20 level names give 21
    /// buttons: a row of 15, then a row of 6.
    /// </summary>
    void drawMapList(int windowID)
    {
        if (GUI.Button(new Rect(mapWindow.rect.width - 40, 2, 38, 16), "X"))
        {
            mapWindow.isUnfold = false;
        }
        GUILayout.BeginHorizontal();
        GUILayoutOption opt = GUILayout.Width(32);
        for (int i = 0; i < MapLevel.levelName.Length + 1; i++)
        {
            string levelName = i + string.Empty;
            int levelIndex = i;
            if (i == MapLevel.levelName.Length)
            {
                levelName = "終";
                levelIndex = 255;
            }
            if (GUILayout.Button(levelName, opt))
            {
                if (myGame)
                {
                    myGame.ruleModule.setNextMapLevel(levelIndex);
                }
                mapWindow.isUnfold = false;
            }
            // Starts a new row after every 15 buttons; FlexibleSpace keeps each full row
            // left-aligned.
            if ((i + 1) % 15 == 0)
            {
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
            }
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUI.DragWindow();
    }

    /// <summary>
    /// Screen placement for a foldable debug window. refresh derives rect from the fold state, the
    /// size and the alignment. Dragging changes rect until the next refresh snaps it back.
    /// </summary>
    [Serializable]
    class WindowRect
    {
        public Rect rect;
        public Vector2 unfoldSize;
        public bool isUnfold;
        public Align align;

        public WindowRect()
        {

        }

        /// <summary>
        /// Size every folded window shrinks to, big enough for the title and the fold button.
        /// </summary>
        public static Vector2 foldSize = new Vector2(60, 20);

        public enum Align { top, bottom, left, right, center }
        public void refresh()
        {
            Vector2 size;
            if (isUnfold)
            {
                size = unfoldSize;
            }
            else
            {
                size = foldSize;
            }
            Vector2 pos = new Vector2();
            // Places the window against a screen edge or in the centre. For example, a top-aligned
            // 600x150 window on a 1920-wide screen gets x = 660 and y = 0.
            switch (align)
            {
                case Align.top: pos = new Vector2((Screen.width - size.x) / 2f, 0); break;
                case Align.bottom: pos = new Vector2((Screen.width - size.x) / 2f, (Screen.height - size.y)); break;
                case Align.left: pos = new Vector2(0, (Screen.height - size.y) / 2f); break;
                case Align.right: pos = new Vector2((Screen.width - size.x), (Screen.height - size.y) / 2f); break;
                case Align.center: pos = new Vector2((Screen.width - size.x) / 2f, (Screen.height - size.y) / 2f); break;
            }
            Vector2 loc = pos;
            rect = new Rect(loc.x, loc.y, size.x, size.y);
        }
    }

    #endregion

    /// <summary>
    /// Matches Unity's log-callback signature. It handles only errors and exceptions: it builds the
    /// message plus up to six trimmed stack frames, skips some known messages, and reports each
    /// distinct text once by requesting errorURL with the text appended.
    /// </summary>
    public void HandleLog(string message, string stackTrace, LogType type)
    {
        if (type != LogType.Error && type != LogType.Exception)
        {
            return;
        }
        List<string> lineList = new List<string>();
        string[] parts = message.Split('\n');
        lineList.AddRange(parts);
        string[] arr = stackTrace.Split('\n');
        int count = 0;
        foreach (string line in arr)
        {
            if (string.IsNullOrEmpty(line))
            {
                continue;
            }
            string str = line;
            // Pulls the line number between the last "cs:" and the last ")". For example, "Foo:Bar
            // () (at Assets/X.cs:42)" gives "42". The frame is then cut at its first "(", becoming
            // "Foo:Bar :42".
            int csIndex = str.LastIndexOf("cs:");
            int endIndex = str.LastIndexOf(')');
            string lineNumberStr = null;
            if (csIndex >= 0 && endIndex >= 0)
            {
                lineNumberStr = str.Substring(csIndex + 3, endIndex - csIndex - 3);
            }
            int index = str.IndexOf('(');
            if (index >= 0)
            {
                str = str.Substring(0, index);
            }
            // Keeps only the last 128 characters of a long frame, where the class and method names
            // sit.
            if (str.Length > 128)
            {
                str = str.Substring(str.Length - 128);
            }
            // Drops the LogError frame itself, which carries no useful location. It does not count
            // toward the frame limit.
            if (str == "UnityEngine.Debug:LogError")
            {
                continue;
            }
            if (lineNumberStr != null)
            {
                lineList.Add(str + ":" + lineNumberStr);
            }
            else
            {
                lineList.Add(str);
            }
            count++;
            // Counts only frames that were kept, so the loop stops after the sixth.
            if (count > 5)
            {
                break;
            }
        }
        string errorStr = MyUtility.joinStr<string>(lineList, null, "\n");

        if (lineList.Count > 0)
        {
            string firstLine = lineList[0];
            // Errors whose first message line starts with one of these prefixes are never
            // reported.
            if (firstLine.StartsWith("Steam Not Ready!!") ||
                firstLine.StartsWith("Failed to spawn server object") ||
                firstLine.StartsWith("Send Error:") ||
                firstLine.StartsWith("Failed to send internal buffer channel") ||
                firstLine.StartsWith("host id out of bound id")
                )
            {
                return;
            }
        }

        // Duplicate check against earlier reports, using the text built above without the user
        // prefix.
        bool hasError = false;
        for (int i = 0; i < errorRecoder.Count; i++)
        {
            if (errorRecoder[i].Equals(errorStr))
            {
                hasError = true;
            }
        }

        if (!hasError)
        {
            errorRecoder.Add(errorStr);
            // Prefixes the user name plus S for server or C for client. Newlines and spaces are
            // then encoded as ^n and ^s so the whole report fits in the URL.
            errorStr = myApp.playerAccount.userName + " _" + (isServer ? "S" : "C") + "\n" + errorStr;
            errorStr = errorStr.Replace("\n", "^n");
            errorStr = errorStr.Replace(" ", "^s");
            string url = myApp.versionCheck.errorURL + errorStr;
            new WWW(url);
        }
    }
}
