/*
 * Holds the state of one match. setBehaviour must come first, because awake registers the game
 * with MyApp and looks up every module among the behaviour's object and children, inactive ones
 * included. gameStart and onDestroy then pass start and end notices to every NetModuleBase found,
 * and onSwtichScene passes scene changes the same way. The implicit bool conversion tests both
 * that the reference is non-null and that onDestroy has not yet run. The player counts change only
 * when refreshPlayerCount is called.
 */
using UnityEngine;

/// <summary>
/// 遊戲主類別(一場比賽)
/// </summary>
public class MyGame
{
    public static bool DEBUG;

    public MyGameBehaviour behaviour;
    public MyApp myApp;

    public RuleModule ruleModule;
    public BuffModule buffModule;
    public MapModule mapModule;
    public MapLevel mapLevel;
    public BattleModule battleModule;
    public MyWorld world;
    public EntityFactory entityFactory;
    public StoreModule storeModule;
    public MedalModule medalModule;
    public PathFindingModule pathFinding;
    public EntityBornModule entityBornModule;
    public PrepareModule prepareModule;
    public FootprintModule footprintModule;
    public CastTargetSelector castTargetSelector;
    public TutorLevel tutorLevel;
    public SelectModule selectModule;
    public IconDragModule iconDragModule;
    public ItemModule itemModule;
    public ItemUsageModule itemUsageModule;
    public ViewModule viewModule;
    public CameraFollow camf;
    public CamController camc;

    public Player player;//本機玩家
    public PlayerInfo[] playerInfos;
    public bool isLockControl;
    public int activePlayerCount { get; private set; }//沒斷線的玩家(含機器人)
    public int humanPlayerCount { get; private set; }

    NetModuleBase[] modules;
    bool isAlive;
    bool hasGameStart;

    /// <summary>
    /// An instance whose onDestroy has run tests false even while a reference to it is still held.
    /// </summary>
    public static implicit operator bool(MyGame game)
    {
        return game != null && game.isAlive;
    }

    public void setBehaviour(MyGameBehaviour behaviour)
    {
        this.behaviour = behaviour;
    }

    //模組都在MyGameBehaviour的物件(或子物件)上
    public void awake()
    {
        myApp = MyApp.instance;
        myApp.myGame = this;
        isAlive = true;

        ruleModule = get<RuleModule>();
        buffModule = get<BuffModule>();
        mapModule = get<MapModule>();
        mapLevel = get<MapLevel>();
        battleModule = get<BattleModule>();
        world = get<MyWorld>();
        entityFactory = get<EntityFactory>();
        storeModule = get<StoreModule>();
        medalModule = get<MedalModule>();
        pathFinding = get<PathFindingModule>();
        entityBornModule = get<EntityBornModule>();
        prepareModule = get<PrepareModule>();
        footprintModule = get<FootprintModule>();
        castTargetSelector = get<CastTargetSelector>();
        tutorLevel = get<TutorLevel>();
        selectModule = get<SelectModule>();
        iconDragModule = get<IconDragModule>();
        itemModule = get<ItemModule>();
        itemUsageModule = get<ItemUsageModule>();
        viewModule = get<ViewModule>();
        // includeInactive is true, so modules on disabled objects also receive game start, game
        // end and scene switch calls.
        modules = behaviour.GetComponentsInChildren<NetModuleBase>(true);

        Camera cam = Camera.main;
        // With no camera tagged MainCamera, camf and camc stay null.
        if (cam)
        {
            camf = cam.GetComponent<CameraFollow>();
            camc = cam.GetComponent<CamController>();
        }
    }

    T get<T>() where T : Component
    {
        // Returns the first match in the behaviour's object or its children, or null, so a module
        // absent from the scene leaves its field null.
        return behaviour.GetComponentInChildren<T>(true);
    }

    public void start()
    {
    }

    public void update()
    {
    }

    public void onDestroy()
    {
        // End notices go out only when gameStart ran, so a match torn down before every player was
        // ready never reports an end without a start.
        if (hasGameStart)
        {
            foreach (NetModuleBase module in modules)
            {
                module._onGameEnd();
            }
            myApp.onGameEnd();
        }
        isAlive = false;
        // A newer game that already registered itself in its own awake keeps its reference.
        if (myApp.myGame == this)
        {
            myApp.myGame = null;
        }
    }

    public void onDrawGizmos()
    {
    }

    public void drawGUI()
    {
    }

    //所有玩家都準備好了
    public void gameStart()
    {
        hasGameStart = true;
        // MyApp hears of the start before any module does.
        myApp.onGameStart();
        foreach (NetModuleBase module in modules)
        {
            module._onGameStart();
        }
    }

    public void refreshPlayerCount()
    {
        activePlayerCount = 0;
        humanPlayerCount = 0;
        // playerInfos must be set before this runs. A disconnected player counts nowhere: two
        // connected humans, one connected robot and one disconnected human give activePlayerCount
        // 3 and humanPlayerCount 2.
        foreach (PlayerInfo info in playerInfos)
        {
            if (info.isDisconnected)
            {
                continue;
            }
            activePlayerCount++;
            if (!info.isRobot)
            {
                humanPlayerCount++;
            }
        }
    }

    //換關卡
    public void onSwtichScene()
    {
        foreach (NetModuleBase module in modules)
        {
            module.onSwitchScene();
        }
    }
}
