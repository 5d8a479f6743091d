// Stands in for Unity's scene and prefab files: the boot scene, LobbyScene and PlayScene, with the objects that the
// game finds by name, the components it gets from them and the prefabs the inspector hands in (blank placeholders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

public static partial class Scenes
{
    static readonly Assembly game = typeof(MyApp).Assembly;

    // The panels under "UI", one object each, named after the class (two BlackMasks are told apart by name).
    static readonly string[] panels = {
        "AltarUI", "BagUI", "BossUI", "CompassUI", "ControlSupportMain", "CreateRoomUI", "DebugUI", "EmotionKeyUI",
        "EmotionSetUI", "EmotionUI", "EndingCheck", "EntityStateUI", "FinalResultUI", "FragmentTipUI", "HeroPickUI",
        "HeroUI", "HurtScreenHint", "InGameChatUI", "InGameOptionUI", "ItemCollectUI", "KeySetUI", "KillMsgUI",
        "LoginBGUI", "MedalCollectUI", "MenuUI", "MoneyPerformUI", "MultiCharUI", "OptionUI", "QuestTipUI", "RankUI",
        "RoomCharUI", "RoomListUI", "RoundResultUI", "SceneModeUI", "SellUI", "SingleCharUI", "StartCountDownUI",
        "StatusInfoUI", "StoreUI", "TimeOutUI", "TimeOutWarning", "TipUI", "TutorBobTipUI", "TutorUI", "VersionCheckUI",
        "WaitingPanel", "WarningUI"
    };

    // Those that the code calls before it first shows them: the menu's pages, and the in-game ones (onGameStart/onGameEnd,
    // HUD calls).
    static readonly string[] awakePanels = {
        "BlackMask", "MenuUI", "WarningUI", "SceneModeUI", "RoomListUI", "MultiCharUI", "RoomCharUI", "HeroUI", "ItemCollectUI",
        "HeroPickUI", "KeySetUI", "EmotionSetUI", "OptionUI", "SingleCharUI", "MedalCollectUI", "StartCountDownUI",
        "BagUI", "EmotionKeyUI", "ControlSupportMain", "EmotionUI", "EntityStateUI", "FinalResultUI", "FragmentTipUI", "TutorUI",
        "RankUI", "QuestTipUI", "StatusInfoUI", "KillMsgUI", "StoreUI", "TutorBobTipUI", "EndingCheck", "MoneyPerformUI", "TipUI",
        "CompassUI", "HurtScreenHint", "TimeOutWarning", "AltarUI", "BossUI", "SellUI"
    };

    // Those that the scene holds shown but see-through (panel alpha 0, which the panel keeps) until the code uses them.
    static readonly string[] shownPanels = { "RoundResultUI" };

    // Those that the scene holds shown and opaque: the code never shows them, it fills them in game (kills, money, hits,
    // emotion bubbles, the bars over the creatures, fragment tips).
    static readonly string[] openPanels = { "KillMsgUI", "MoneyPerformUI", "HurtScreenHint", "EmotionUI", "EntityStateUI", "ControlSupportMain", "FragmentTipUI" };

    // Array lengths that the scene gives the inspector arrays the code indexes ("Class.field").
    static readonly Dictionary<string, int> arraySizes = new Dictionary<string, int> {
        { "MenuUI.titleImg", 2 }, { "MenuUI.mainButtons", 6 }, { "MenuUI.collectButtonArr", 3 }, { "MenuUI.optionButtonArr", 3 },
        { "UIManager.cursorDataArr", 4 }, { "WallView.srArr", 4 }, { "FinalResultUI.heroSlots0", 4 }, { "FinalResultUI.heroSlots1", 4 },
        { "RankSlot.rankColor", 4 }, { "EntityStateBar.skillSpot", 4 }, { "EntityStateBar.skillStateColor", 3 },
        { "StatusInfoUI.scrollSlotArr", 3 }, { "PageTabGroup.tabs", 3 }, { "StatusInfoUI.equipSlotArr", 2 },
        { "HeroUI.skinButtons", 2 }, { "SingleCharUI.skinButtons", 2 }, { "RoomCharUI.skinButtons", 2 },
        { "FinalMedalSlot.medalSpriteName", Enum.GetValues(typeof(DungeonMedal)).Length }, { "DoorView.animObject", 3 },
        { "MoneyEffect.animSpriteName", 1 }, { "EmotionSetUI.setSlotArr", 6 }, { "StoreUI.levelButtons", 3 },
        { "TransferTeleportView.transferTeleport", 2 },
    };

    // The items that the scene lays out under a container field ("Class.field" -> the parent the scene puts the
    // container under if not its owner, the items' component and their count).
    static readonly Dictionary<string, (string parent, Type type, int count)> containerItems = new Dictionary<string, (string, Type, int)> {
        { "KeySetUI.basicKeyGrid", (null, typeof(OCKeySet), 10) }, { "KeySetUI.bagKeyGrid", (null, typeof(OCKeySet), 6) },
        { "KeySetUI.emoKeyGrid", (null, typeof(OCKeySet), 6) }, { "FinalResultUI.medalOwnerTextObj", ("Canvas", typeof(Text), 4) },
    };

    // Inspector values of the placeholders that fields hold ("Class.field" -> field name, value, ...).
    static readonly Dictionary<string, object[]> fieldValues = new Dictionary<string, object[]> {
        { "CreateRoomUI.memberArrowField", new object[] { "minValue", 2, "maxValue", 6 } },
        { "CreateRoomUI.roundArrowField", new object[] { "minValue", 1, "maxValue", 5 } },
        { "BagUI.slotPrefab", new object[] { "canDrag", true } },
        { "MoneyPerformUI.moneyPrefabSmall", new object[] { "animRate", 0.1f } },
        { "MoneyPerformUI.moneyPrefabMiddle", new object[] { "animRate", 0.1f } },
        { "MoneyPerformUI.moneyPrefabBig", new object[] { "animRate", 0.1f } },
    };

    // UnityEvents wired in the inspector: the InputField at "Class.field" ends its edit into the owner's method.
    static readonly Dictionary<string, string> endEditCalls = new Dictionary<string, string> {
        { "RoomCharUI.inputField", "onEndEdit" }, { "InGameChatUI.inputField", "onEndEdit" },
    };

    // Colliders that a prefab holds on the object that takes the clicks ("Class.field" -> the field naming that object,
    // "" for the owner's own), so that disabling them refuses the click.
    static readonly Dictionary<string, string> collidersOn = new Dictionary<string, string> {
        { "HeroSlot.box", "btn" }, { "SkinButton.box", "" }, { "EmotionTableSlot.box", "" },
    };

    // Animators on the owner's own object whose trigger's clip ends in an animation event ("Class.field" -> trigger, method).
    static readonly Dictionary<string, (string trigger, string method)> clipEvents = new Dictionary<string, (string, string)> {
        { "TutorTip.anim", ("t_hide", "onEnd") },
    };

    // Fields that the inspector leaves empty ("Class.field"): the code sets them when it runs, or the prefab builder
    // sets them (a boss's colour flicker on its model).
    static readonly string[] unsetFields = { "Entity.myRigidbody2D", "Creature.atkArea", "BossColorVarity.caa" };

    // The string keys that the scene's button labels hold ("Class.field", one per array element).
    static readonly Dictionary<string, string[]> labelKeys = new Dictionary<string, string[]> {
        { "MenuUI.mainButtons", new[] { "str_menu_play", "str_menu_multi", "str_menu_hero", "str_menu_collect", "str_menu_option", "str_menu_quit" } },
        { "MenuUI.collectButtonArr", new[] { "str_collect_item", "str_collect_scroll", "str_collect_medal" } },
        { "MenuUI.optionButtonArr", new[] { "str_option_hotkey", "str_option_keySet", "str_option_system" } },
        { "MenuUI.returnButton", new[] { "str_menu_return" } }, { "MenuUI.friendsButton", new[] { "str_menu_friends" } },
        { "SceneModeUI.tutorBtn", new[] { "str_sceneMode_tutor" } }, { "SceneModeUI.singleModeBtn", new[] { "str_sceneMode_single" } },
        { "SceneModeUI.multiMatchBtn", new[] { "str_sceneMode_quickMatch" } }, { "SceneModeUI.multiRoomBtn", new[] { "str_sceneMode_roomList" } },
        { "KeySetUI.continuBtn", new[] { "str_keySet_continue" } }, { "KeySetUI.resetBtn", new[] { "str_keySet_reset" } },
        { "RoomListUI.refreshBtn", new[] { "str_roomList_refresh" } }, { "RoomListUI.createRoomBtn", new[] { "str_roomList_create" } },
        { "RoomListUI.joinBtn", new[] { "str_roomList_join" } }, { "CreateRoomUI.confirmButton", new[] { "str_createRoom_confirm" } },
        { "RoomCharUI.confirmButton", new[] { "str_room_ready" } }, { "RoomCharUI.forceStartBtn", new[] { "str_room_start" } },
        { "RoomCharUI.addRobotBtn", new[] { "str_room_addRobot" } }, { "SingleCharUI.startBtn", new[] { "str_single_start" } },
        { "SingleCharUI.aiLevelBtn0", new[] { "str_single_aiEasy" } }, { "SingleCharUI.aiLevelBtn1", new[] { "str_single_aiHard" } },
    };

    static readonly string dataDir = findDataDir();

    static string findDataDir()
    {
        for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir)) {
            if (File.Exists(Path.Combine(dir, "data", "versionData.txt"))) {
                return Path.Combine(dir, "data");
            }
        }
        return Path.Combine(Directory.GetCurrentDirectory(), "data");
    }

    static TextAsset text(string name)
    {
        return new TextAsset(File.ReadAllText(Path.Combine(dataDir, name + ".txt"))) { name = name };
    }

    public static void buildBoot()
    {
        Engine.loading = true;
        new GameObject("Canvas");
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("Rebindable Manager").AddComponent<RebindableData>();
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

        GameObject netObj = new GameObject("NetManager");
        netObj.SetActive(false);
        NetManager net = netObj.AddComponent<NetManager>();
        net.playerPrefab = prefab("ClientPlayer", typeof(NetworkIdentity), typeof(ClientPlayer));
        // Stopping the host or client returns to the menu's scene.
        net.offlineScene = "LobbyScene";

        Database db = new GameObject("Database").AddComponent<Database>();
        setupDatabase(db);

        GameObject ui = new GameObject("UI");
        foreach (string name in panels) {
            addPanel(ui, name, name);
        }
        addPanel(ui, "BlackMask", "BlackMask");
        addPanel(ui, "BlackMask", "InGameMask");
        ui.AddComponent<UIManager>();

        new GameObject("MyApp").AddComponent<MyAppBehaviour>().net = net;
        fillScene();
        Engine.early = new[] { typeof(Database), typeof(MyAppBehaviour), typeof(ModuleBase), typeof(MyGameBehaviour) };
        Engine.late = new[] { typeof(UIManager) };
        Engine.FinishLoading();
    }

    static void addPanel(GameObject ui, string type, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(ui.transform);
        bool shown = Array.IndexOf(shownPanels, name) >= 0;
        go.AddComponent<UIPanel>().alpha = shown ? 0 : 1;
        // A hidden panel waits inactive, its isShow off, until the code first shows it; those that the code calls
        // before showing them are awake from the start.
        bool open = Array.IndexOf(openPanels, name) >= 0;
        ((UIBase)go.AddComponent(game.GetType(type))).isShow = name == "BlackMask" || shown || open;
        go.SetActive(shown || open || Array.IndexOf(awakePanels, name) >= 0);
    }

    public static void buildLobby()
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
    }

    static GameObject child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static GameObject prefab(string name, params Type[] types)
    {
        GameObject go = Engine.NewPrefab(name);
        foreach (Type t in types) {
            fill(go.AddComponent(t), 0);
        }
        return go;
    }

    // Unity's inspector would have set these: each unset field gets a blank placeholder with the component it names.
    static void fillScene()
    {
        foreach (GameObject go in Engine.AllGameObjects.ToList()) {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) {
                fill(mb, 0);
            }
        }
    }

    static bool isInspectorField(FieldInfo f)
    {
        return !f.IsStatic && !f.IsInitOnly && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)
            && f.GetCustomAttribute<NonSerializedAttribute>() == null && f.GetCustomAttribute<HideInInspector>() == null
            && f.DeclaringType.Assembly == game;
    }

    static void fill(Component comp, int depth)
    {
        if (depth > 3 || comp.GetType().Assembly != game) {
            return;
        }
        foreach (FieldInfo f in comp.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(isInspectorField)) {
            Type ft = f.FieldType;
            object value = f.GetValue(comp);
            string key = f.DeclaringType.Name + "." + f.Name;
            if (Array.IndexOf(unsetFields, key) >= 0) {
                continue;
            }
            if (clipEvents.TryGetValue(key, out var clip) && (value == null || (value is UnityEngine.Object a && !a))) {
                Animator anim = comp.GetComponent<Animator>() ?? comp.gameObject.AddComponent<Animator>();
                anim.clipEvents[clip.trigger] = clip.method;
                f.SetValue(comp, anim);
                continue;
            }
            if (collidersOn.TryGetValue(key, out string on) && (value == null || (value is UnityEngine.Object v && !v))) {
                FieldInfo of = on == "" ? null : comp.GetType().GetField(on);
                if (of != null && of.GetValue(comp) == null) {
                    of.SetValue(comp, placeholder(comp, of.FieldType, on, depth, labelKey(f.DeclaringType.Name + "." + on, 0)));
                }
                object target = of == null ? comp : of.GetValue(comp);
                GameObject holder = target as GameObject ?? ((Component)target).gameObject;
                f.SetValue(comp, holder.GetComponent(ft) ?? holder.AddComponent(ft));
                continue;
            }
            if (ft.IsArray && isPlaceable(ft.GetElementType()) && arraySizes.TryGetValue(key, out int size)
                && (value == null || ((Array)value).Length == 0)) {
                Array arr = Array.CreateInstance(ft.GetElementType(), size);
                for (int i = 0; i < size; i++) {
                    arr.SetValue(placeholder(comp, ft.GetElementType(), f.Name + i, depth, labelKey(key, i)), i);
                }
                f.SetValue(comp, arr);
            } else if (isPlaceable(ft) && (value == null || (value is UnityEngine.Object o && !o))) {
                object p = placeholder(comp, ft, f.Name, depth, labelKey(key, 0));
                f.SetValue(comp, p);
                if (containerItems.TryGetValue(key, out var items)) {
                    GameObject holder = p as GameObject ?? ((Component)p).gameObject;
                    if (items.parent != null) {
                        holder.transform.SetParent(GameObject.Find(items.parent).transform);
                    }
                    for (int i = 0; i < items.count; i++) {
                        fill(child(holder, items.type.Name + i).AddComponent(items.type), depth + 1);
                    }
                }
                if (endEditCalls.TryGetValue(key, out string method)) {
                    ((InputField)p).onEndEdit.AddListener((UnityEngine.Events.UnityAction<string>)Delegate.CreateDelegate(
                        typeof(UnityEngine.Events.UnityAction<string>), comp, method));
                }
                for (int i = 0; fieldValues.TryGetValue(key, out object[] vals) && i < vals.Length; i += 2) {
                    p.GetType().GetField((string)vals[i]).SetValue(p, vals[i + 1]);
                }
            } else if (value == null) {
                // Unity never leaves a serialized string, array, list or [Serializable] class null.
                if (ft == typeof(string)) {
                    f.SetValue(comp, "");
                } else if (ft.IsArray && ft.GetArrayRank() == 1) {
                    arraySizes.TryGetValue(key, out size);
                    Array arr = Array.CreateInstance(ft.GetElementType(), size);
                    for (int i = 0; i < size && ft.GetElementType().IsClass; i++) {
                        arr.SetValue(ft.GetElementType() == typeof(string) ? "" : Activator.CreateInstance(ft.GetElementType()), i);
                    }
                    f.SetValue(comp, arr);
                } else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)
                           || ft.IsClass && ft.IsSerializable && ft.Assembly == game && ft.GetConstructor(Type.EmptyTypes) != null) {
                    f.SetValue(comp, Activator.CreateInstance(ft));
                }
            }
        }
    }

    static bool isPlaceable(Type t)
    {
        return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Component) && t != typeof(MonoBehaviour) && t != typeof(Behaviour));
    }

    static string labelKey(string key, int i)
    {
        return labelKeys.TryGetValue(key, out string[] keys) && i < keys.Length ? keys[i] : "";
    }

    static object placeholder(Component owner, Type type, string name, int depth, string text)
    {
        if (type != typeof(GameObject)) {
            foreach (GameObject live in Engine.AllGameObjects) {
                Component existing = live.GetComponent(type);
                if (existing && existing.GetType() == type && (existing is UIBase && live.name == type.Name && live.transform.parent && live.transform.parent.name == "UI"
                    || existing is ModuleBase || existing is NetworkBehaviour || existing is Database)) {
                    return existing;
                }
            }
        }
        if (typeof(NetworkBehaviour).IsAssignableFrom(type) || typeof(ModuleBase).IsAssignableFrom(type)) {
            return null;
        }
        bool isPrefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || owner is Database;
        GameObject go = isPrefab ? Engine.NewPrefab(name) : new GameObject(name);
        if (!isPrefab) {
            go.transform.SetParent(owner.transform);
        }
        if (name.IndexOf("button", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("btn", StringComparison.OrdinalIgnoreCase) >= 0
            || type == typeof(UIPopupList)) {
            go.AddComponent<BoxCollider>();
            child(go, "Background").AddComponent<UISprite>();
            child(go, "Label").AddComponent<UILabel>().text = text;
        }
        if (type == typeof(GameObject) || type == typeof(Transform)) {
            return type == typeof(Transform) ? go.transform : go;
        }
        if (type == typeof(InputField)) {
            go.AddComponent<UnityEngine.UI.Image>();
        } else if (type == typeof(UITextList)) {
            go.AddComponent<UILabel>();
        }
        Component c = go.AddComponent(type);
        if (c is UIPopupList list) {
            list.textLabel = go.GetComponentInChildren<UILabel>();
        }
        fill(c, depth + 1);
        return c;
    }
}
