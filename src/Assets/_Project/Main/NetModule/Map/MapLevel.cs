/*
 * Builds and changes the shared map's playing field. It loads hand-made levels from text data,
 * generates maze and room layouts at random, closes the arena from the outside in, and lays out
 * the route-choice strip with its teleports. Level loading and the route strip go through the
 * server: setupLevel and showRoute send RPCs, and each client then clears old content and passes a
 * full tile array plus an entity list to MapModule.set. setupMaze, buildRoom and updateLavaLevel
 * work directly on the local map instead. setup must supply the MapModule before any build call,
 * and start must parse the level text before a named level can be found.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;

public class MapLevel : NetModuleBase {
    //傳送陣到最終回合
    public const byte FINAL_ROUND = 255;
    /// <summary>
    /// Level ids are bytes but are not contiguous per element (ice runs 4 to 10, then 27, 41 to 43
    /// and 46), so group membership comes from the LEVEL_BOX arrays below, not from ranges.
    /// </summary>
    public const byte BOSS_GRASS = 1;
    public const byte BOSS_ICE = 2;
    public const byte BOSS_ROCK = 3;
    public const byte N_LAVA_RIVER_RECT = 4;
    public const byte N_INTERESTING_ICE_RECT = 5;
    public const byte N_GENERAL_ICE_IRECT = 6;
    public const byte N_NORMAL_ICE_LEVEL = 7;
    public const byte N_BRIDGE_ICE_LEVEL = 8;
    public const byte N_MAINLAND_ICE_LEVEL = 9;
    public const byte N_TWO_RIVERS_ICE_LEVEL = 10;
    public const byte N_NORMAL_ICE_ORIGIN = 27;
    public const byte N_NORMAL_MAZEICE_LEVEL = 41;
    public const byte N_NORMAL_MAZE_ICE_II_LEVEL = 42;
    public const byte N_NORMAL_RECT_ICE_II_LEVEL = 43;
    public const byte N_NORMAL_MAZE_ICE_III_LEVEL = 46;
    public const byte N_FOREST = 11;
    public const byte N_GRASS_RECT = 12;
    public const byte N_INTERESTING_GRASS_RECT = 13;
    public const byte N_BUKA_GAME_RECT = 14;
    public const byte N_WOODS_ROAD_RECT = 15;
    public const byte N_APART_FOREST_LEVEL = 16;
    public const byte N_DENSE_FOREST_LEVEL = 17;
    public const byte N_TREE_FOREST_LEVEL = 18;
    public const byte N_TELEPORT_FOREST_LEVEL = 19;
    public const byte N_MAZE_GRASS_LEVEL = 34;
    public const byte N_MAZE_GRASSII_LEVEL = 36;
    public const byte N_MAZE_GRASSIII_LEVEL = 40;
    public const byte N_CELLAR_RECT = 20;
    public const byte N_INTERESTING_CELLAR_RECT = 21;
    public const byte N_GENERAL_CELLAR_IRECT = 22;
    public const byte N_NORMAL_ROCK_LEVEL = 23;
    public const byte N_PRISON_ROCK_LEVEL = 24;
    public const byte N_BOMBMAN_ROCK_LEVEL = 25;
    public const byte N_TELEPORT_ROCK_LEVEL = 26;
    public const byte N_MAZE_ROCK_LEVEL = 32;
    public const byte N_MAZE_ROCKI_LEVEL = 33;
    public const byte N_MAZE_ROCKII_LEVEL = 39;
    public const byte N_RECT_ROCK_I_LEVEL = 44;
    public const byte N_RECT_ROCK_II_LEVEL = 45;
    public const byte N_NOOB_TEACH = 28;
    public const byte N_TEACHNORMAL_MAP = 29;
    public const byte FINALLEVEL_4P_1_MAP = 30;
    public const byte FINALLEVEL_4P_2_MAP = 35;
    public const byte FINALLEVEL_ICE_MAP = 47;
    public const byte FINALLEVEL_8P_1_MAP = 31;
    /// <summary>
    /// Has the same value, 32, as N_MAZE_ROCK_LEVEL, so the two names compare equal.
    /// </summary>
    public const byte N_MAZE_ROCL_LEVEL = 32;
    /// <summary>
    /// Used twice: as the side of the roomState grid and as the corridor width in buildRoom.
    /// Changing it changes both.
    /// </summary>
    private const int corridorSize = 3;

    #region 全域靜態
    /// <summary>
    /// Nine forest level ids. The matching _MULT array below holds the same nine plus three grass
    /// maze levels.
    /// </summary>
    public static readonly byte[] LEVEL_BOX_FOREST = new byte[] {
        N_FOREST,
        N_GRASS_RECT,
        N_INTERESTING_GRASS_RECT,
        N_BUKA_GAME_RECT,
        N_WOODS_ROAD_RECT,
        N_APART_FOREST_LEVEL,
        N_DENSE_FOREST_LEVEL,
        N_TREE_FOREST_LEVEL,
        N_TELEPORT_FOREST_LEVEL
    };

    public static readonly byte[] LEVEL_BOX_ICE = new byte[] {
        N_LAVA_RIVER_RECT,
        N_INTERESTING_ICE_RECT,
        N_GENERAL_ICE_IRECT,
        N_NORMAL_ICE_LEVEL,
        N_BRIDGE_ICE_LEVEL,
        N_MAINLAND_ICE_LEVEL,
        N_TWO_RIVERS_ICE_LEVEL,
        N_NORMAL_ICE_ORIGIN,
        N_NORMAL_RECT_ICE_II_LEVEL
    };

    public static readonly byte[] LEVEL_BOX_ROCK = new byte[] {
        N_CELLAR_RECT,
        N_INTERESTING_CELLAR_RECT,
        N_GENERAL_CELLAR_IRECT,
        N_NORMAL_ROCK_LEVEL,
        N_PRISON_ROCK_LEVEL,
        N_BOMBMAN_ROCK_LEVEL,
        N_TELEPORT_ROCK_LEVEL,
        N_RECT_ROCK_I_LEVEL,
        N_RECT_ROCK_II_LEVEL
    };

    /// <summary>
    /// LEVEL_BOX_FOREST with the three grass maze levels appended, giving twelve entries. The ice
    /// and rock _MULT arrays follow the same pattern.
    /// </summary>
    public static readonly byte[] LEVEL_BOX_FOREST_MULT = new byte[] {
        N_FOREST,
        N_GRASS_RECT,
        N_INTERESTING_GRASS_RECT,
        N_BUKA_GAME_RECT,
        N_WOODS_ROAD_RECT,
        N_APART_FOREST_LEVEL,
        N_DENSE_FOREST_LEVEL,
        N_TREE_FOREST_LEVEL,
        N_TELEPORT_FOREST_LEVEL,
        N_MAZE_GRASS_LEVEL,
        N_MAZE_GRASSII_LEVEL,
        N_MAZE_GRASSIII_LEVEL
    };

    public static readonly byte[] LEVEL_BOX_ICE_MULT = new byte[] {
        N_LAVA_RIVER_RECT,
        N_INTERESTING_ICE_RECT,
        N_GENERAL_ICE_IRECT,
        N_NORMAL_ICE_LEVEL,
        N_BRIDGE_ICE_LEVEL,
        N_MAINLAND_ICE_LEVEL,
        N_TWO_RIVERS_ICE_LEVEL,
        N_NORMAL_ICE_ORIGIN,
        N_NORMAL_RECT_ICE_II_LEVEL,
        N_NORMAL_MAZEICE_LEVEL,
        N_NORMAL_MAZE_ICE_II_LEVEL,
        N_NORMAL_MAZE_ICE_III_LEVEL

    };

    public static readonly byte[] LEVEL_BOX_ROCK_MULT = new byte[] {
        N_CELLAR_RECT,
        N_INTERESTING_CELLAR_RECT,
        N_GENERAL_CELLAR_IRECT,
        N_NORMAL_ROCK_LEVEL,
        N_PRISON_ROCK_LEVEL,
        N_BOMBMAN_ROCK_LEVEL,
        N_TELEPORT_ROCK_LEVEL,
        N_RECT_ROCK_I_LEVEL,
        N_RECT_ROCK_II_LEVEL,
        N_MAZE_ROCK_LEVEL,
        N_MAZE_ROCKI_LEVEL,
        N_MAZE_ROCKII_LEVEL
    };

    /// <summary>
    /// Level names in a fixed order. Each trailing number is the entry's index plus one, so
    /// "normal_tile" sits at index 0.
    /// </summary>
    public static readonly string[] levelName = new string[] {
        "normal_tile", // 1
        "boss_grass", // 2
        "boss_ice", // 3
        "BossRockLevel", // 4
        "normal_lavaRiverRect", // 5
        "normal_InterestingIceRect", // 6
        "normal_generalIceIRect", // 7
        "normal_normalIceLevel", // 8
        "normal_bridgeIceLevel", // 9
        "normal_mainlandIceLevel", // 10
        "normal_twoRiversIceLevel", // 11
        "normal_forest", // 12
        "normal_grassRect", // 13
        "normal_InterestingGrassRect", // 14
        "normal_BukaGameRect", // 15
        "normal_woodsRoadRect", // 16
        "normal_apartForestLevel", // 17
        "normal_denseForestLevel", // 18
        "normal_treeForestLevel", // 19
        "normal_teleportForestLevel", // 20
        "normal_CellarRect", // 21
        "normal_InterestingCellarRect", // 22
        "normal_generalCellarIRect", // 23
        "normal_normalRockLevel", // 24
        "normal_prisonRockLevel", // 25
        "normal_bombManRockLevel", // 26
        "normal_teleportRockLevel", // 27
        "normal_normalIceOrigin", // 28
        "normal_noobTeach", // 29
        "character_teachNormal_map", // 30
        "finalLevel_4p_1_map", // 31
        "finalLevel_8p_1_map",  //32
        "normal_mazeRockLevel", //33
        "normal_mazeRockILevel", //34
        "normal_mazeGrassILevel", //35
        "finalLevel_4p_2_map", //36
        "normal_mazeGrassIILevel",//37
        "character_teachSpOutline_map",//38
        "teamFight_01_map",//39
        "normal_mazeRockIILevel",//40
        "normal_mazeGrassIIILevel",//41
        "normal_mazeIceILevel",//42
        "normal_mazeIceIILevel",//43
        "normal_rectIceILevel",//44
        "normal_rectRockILevel",//45
        "normal_rectRockIILevel",//46
        "normal_mazeIceIIILevel",//47
        "finalLevel_ice_map",//48
         "finalLevel_iceII_map"//49
    };
    #endregion

    #region 實例
    /// <summary>
    /// Set only by setup; every RPC handler and build method dereferences it.
    /// </summary>
    MapModule map;
    /// <summary>
    /// Parsed in start from data.mapLevelData. Its levelDataDic, keyed by level name, is what
    /// getLevelData and getLevelDataEntCount look up.
    /// </summary>
    private MapLevelReader levelReader = new MapLevelReader();
    #endregion

    /// <summary>
    /// Allocated as corridorSize × corridorSize (3×3) in setup, the same grid size that buildRoom's
    /// room coordinates assume.
    /// </summary>
    public int[,] roomState; //建置每個地區用的

    /// <summary>
    /// Registers both RPC handlers under their hash ids, so incoming RPC messages for this type
    /// reach the InvokeRpc methods. Static field initializers such as kRpcRpc_setupLevel run before
    /// this body, so the ids are already set here.
    /// </summary>
    static MapLevel() {
        NetworkBehaviour.RegisterRpcDelegate(typeof(MapLevel), kRpcRpc_setupLevel, new NetworkBehaviour.CmdDelegate(InvokeRpcRpc_setupLevel));
        NetworkBehaviour.RegisterRpcDelegate(typeof(MapLevel), kRpcRpc_showRoute, new NetworkBehaviour.CmdDelegate(InvokeRpcRpc_showRoute));
        NetworkCRC.RegisterBehaviour("MapLevel", 0);
    }

    #region 被呼叫的方法
    /// <summary>
    /// Must run before any level is built, because every build path uses map. Each call replaces
    /// roomState with a fresh zeroed grid.
    /// </summary>
    public void setup(MapModule map) {
        this.map = map;
        roomState = new int[corridorSize, corridorSize];
    }

    protected override void start() {
        base.start();
        // If the level asset is missing, only an error is logged and nothing is parsed, so every
        // later lookup by level name reports the level as not found.
        if (data.mapLevelData != null) {
            levelReader.setup(data.mapLevelData.text);
        }
        else {
            Debug.LogError("找不到data.mapLevelData");
        }
    }

    /// <summary>
    /// 在伺服器上呼叫
    /// </summary>
    /// <param name="levelName"></param>
    public void setupLevel(string levelName, bool isBattle= true) {
        // Calls made off the server do nothing. The RPC reaches every client, including a host's
        // own client, which then runs Rpc_setupLevel.
        if (isServer) {
            CallRpc_setupLevel(levelName, isBattle);
        }
    }

    /// <summary>
    /// Runs on each client. It removes current world objects and buildings, copies the named level
    /// into fresh arrays, sets the safe zone from the level's zoneRect and writes everything to the
    /// map. Clearing comes first so that nothing from the previous level stays beside the new one.
    /// </summary>
    [ClientRpc]
    private void Rpc_setupLevel(string levelName, bool isBattle) {
        //清除一切關卡資料
        myGame.world.destroyAll(false);
        map.destroyAllBuilding(false);
        //設置關卡，依照關卡掛物件
        MapLevelData levelData;
        ushort[] mapIndexArr;
        List<MapEntInfo> entList;
        getLevelData(levelName, out levelData, out mapIndexArr, out entList);
        map.setSafePosRange(levelData.zoneRect);

        // Writes from origin (0,0) with the same size literal that Rpc_showRoute uses; the
        // entities are the list that getLevelData built.
        map.set(0, 0, 76, mapIndexArr, entList.ToArray(), false);
        // With isBattle false, as gotoMarket passes, the rule module's onSetLevel is skipped, so
        // loading a non-battle level does not notify it.
        if (isBattle) {
            myGame.ruleModule.onSetLevel(levelData);
        }
    }

    /// <summary>
    /// 計算特定關卡的物件數量
    /// </summary>
    /// <param name="levelName"></param>
    /// <returns></returns>
    private int getLevelDataEntCount(string levelName) {
        // Applies the same three tests as getLevelData, so for one level it returns the number of
        // entities getLevelData would add. Returns 0 when the level is unknown.
        int count = 0;
        MapLevelData levelData;
        if (levelReader.levelDataDic.TryGetValue(levelName, out levelData)) {
            char[] entIndexArr = levelData.entIndex;
            for (int i = 0; i < Map.ARR_SIZE; i++) {
                string entDefineName;
                // A cell holds an entity only when its char differs from the reader's empty
                // marker, the char has an entry in entDic, and that entry is a non-empty name.
                if (entIndexArr[i] != MapLevelReader.ENT_CHAR_INIT &&
                    levelData.entDic.TryGetValue(entIndexArr[i], out entDefineName) &&
                    !string.IsNullOrEmpty(entDefineName)) {
                    count++;
                }
            }
        }
        else {
            Debug.LogError("找不到關卡" + levelName);
        }
        return count;
    }

    /// <summary>
    /// 複製level資料
    /// </summary>
    /// <param name="levelData"></param>
    /// <returns></returns>
    private void getLevelData(string levelName, out MapLevelData levelData, out ushort[] mapIndexArr, out List<MapEntInfo> entList) {
        // The outputs are allocated before the lookup. An unknown level therefore still yields a
        // zero-filled tile array and an empty list, with levelData left at its default by
        // TryGetValue.
        mapIndexArr = new ushort[Map.ARR_SIZE];
        entList = new List<MapEntInfo>();

        if (levelReader.levelDataDic.TryGetValue(levelName, out levelData)) {
            //地板
            char[] entIndexArr = levelData.entIndex;
            for (int i = 0; i < Map.ARR_SIZE; i++) {
                // Tile ids are copied element by element into the new array, so later writes to
                // mapIndexArr do not touch the parsed level.
                mapIndexArr[i] = levelData.tileIndex[i];
                string entDefineName;
                if (entIndexArr[i] != MapLevelReader.ENT_CHAR_INIT &&
                    levelData.entDic.TryGetValue(entIndexArr[i], out entDefineName) &&
                    !string.IsNullOrEmpty(entDefineName)) {
                    MapEntInfo entInfo = new MapEntInfo();
                    // The entity name from the level text is resolved to the game's entity index.
                    // x and y come from the cell's position and are stored as bytes, so any
                    // coordinate above 255 would wrap.
                    entInfo.entIndex = data.getEntityData(entDefineName).index;
                    Vector2 pos = Map.getPos(i);
                    entInfo.x = (byte)pos.x;
                    entInfo.y = (byte)pos.y;
                    //設置初始的物件等級
                    byte entLevel = levelData.entValueIndex[i];
                    entInfo.level = entLevel;
                    entList.Add(entInfo);
                }
            }
            // This method runs inside the client RPC, but only an instance that is also the server
            // sets the floor texture; a pure client skips this step.
            if (isServer) {
                map.setFloorTexture(levelData.wallTexture);
            }
        }
        else {
            Debug.LogError("找不到關卡" + levelName);
        }
    }

    /// <summary>
    /// 若要放置相同的物件，則使用函式getCodePos
    /// </summary>
    /// <param name="levelData"></param>
    /// <param name="code"></param>
    /// <returns></returns>
    public Vector2 getCodePos(MapLevelData levelData, char code) {
        // Scans in array order and returns the first cell whose entity char equals code. With no
        // match it logs and returns Vector2.zero, which callers can only tell apart from a real
        // position of zero by the log.
        for (int i = 0; i < Map.ARR_SIZE; i++) {
            if (levelData.entIndex[i] == code) {
                return Map.getPos(i);
            }
        }
        Debug.LogError("找不到代號 : " + code);
        return Vector2.zero;
    }

    /// <summary>
    /// Returns every matching cell in array order, or an empty array, without logging, when code is
    /// absent.
    /// </summary>
    public Vector2[] getCodePosArr(MapLevelData levelData, char code) {
        List<Vector2> list = new List<Vector2>();
        for (int i = 0; i < Map.ARR_SIZE; i++) {
            if (levelData.entIndex[i] == code) {
                list.Add(Map.getPos(i));
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// 由外向內的地板，該層是否要切換成某個地板
    /// (A)Level是熔岩等級，用戶使用 (B)Level是牆壁等級，用於最終戰區域
    /// </summary>
    /// <param name="lavaLevel"></param>
    public void updateLavaLevel(int lavaLevel, bool isLava, ushort wallTile = 0) {
        //因為tile的數量受到真理之眼的影像影響，使用地圖紀錄來異變
        for (int y = 0; y < Map.Z_SIZE; y++) {
            // Only interior cells are visited; the outer row and column on each side are skipped.
            // Mode A (isLava) turns cells into TILE_INIT at once, while mode B raises wallTile
            // walls through BigObstacle animations.
            for (int x = 0; x < Map.X_SIZE; x++) {
                //(已經放置過的位置跳過)
                if (x == 0 || y == 0 ||
                    x >= Map.X_SIZE - 1 || y >= Map.Z_SIZE - 1) { continue; }
                ushort tile = map.getTile(x, y);
                // Cells already in the target state are skipped, so repeated calls with a growing
                // lavaLevel only touch cells not yet converted.
                if (isLava && Map.isLava(tile)) { continue; }
                if (!isLava && Map.isWall(tile)) { continue; }

                //(B)尋找目標是否在被改變的等地
                bool isSetTile = false;
                bool isUpLeft;
                int diffCount = 0;
                int diffMax = 0;
                // mapWidth is a literal here, not Map.X_SIZE. The ring arithmetic below treats
                // interior coordinates 1 and 74 as the outermost ring.
                int mapWidth = 74;
                // Cells with x <= y make up the first half of each ring and are counted forward
                // from its corner. All other cells are counted backward from the ring's end.
                if (x - y <= 0) { isUpLeft = true; } else { isUpLeft = false; }
                int nearUpDown = 0;
                int nearLeftRight = 0;
                if (y > mapWidth / 2) {
                    nearUpDown = Math.Abs(mapWidth - y);
                }
                else {
                    nearUpDown = Math.Abs(1 - y);
                }
                if (x > mapWidth / 2) {
                    nearLeftRight = Math.Abs(mapWidth - x);
                }
                else {
                    nearLeftRight = Math.Abs(1 - x);
                }
                // diffMax is the ring number: the distance to the nearest interior edge, 0 for the
                // outermost ring. On a tie the left/right distance is used, which is the same
                // value.
                if (nearUpDown < nearLeftRight) {
                    diffMax = nearUpDown;
                }
                else {
                    diffMax = nearLeftRight;
                }

                //由外向內跑的關地地板邊緣
                if (isUpLeft) {
                    if (diffMax == 0) {
                        diffCount = ((x - 1) + y - 2 * diffMax);
                    }
                    else {
                        for (int i = 0; i < diffMax; i++) {
                            diffCount += (mapWidth - i * 2) * 4 - 4;
                        }
                        diffCount += (x - 1) + y - 2 * diffMax;
                    }
                }
                //由右往左跑的關地地板邊緣
                else {
                    // Adds the current ring's full length (the loop runs to diffMax inclusive),
                    // then subtracts x + y − 3 − 2·diffMax to count back from that ring's end.
                    for (int i = 0; i < diffMax + 1; i++) {
                        diffCount += (mapWidth - i * 2) * 4 - 4;
                    }
                    diffCount += (-x) - (y - (1 + (diffMax + 1) * 2));
                }
                // Every cell whose order is below lavaLevel is converted, so lavaLevel is the
                // number of ring cells affected from the outside in; 0 affects none.
                if (diffCount < lavaLevel) { isSetTile = true; }

                //塗滿 & 建物加入
                if (isSetTile) {
                    // Lava mode writes the tile straight into the map array and refreshes that
                    // cell.
                    if (isLava) {
                        tile = Map.TILE_INIT;
                        map.mapIndexArr[x, y] = tile;
                        map.refresh(x, y);
                    }
                    else {
                        // Wall mode does not write the tile yet: a BigObstacle carries it, and
                        // onBigObstacleDone stores it when the animation ends. Until then the cell
                        // still reads as non-wall, so another call made in that window spawns a
                        // second obstacle for the same cell.
                        tile = wallTile;
                        int wallCount = 0;
                        bool[] isWall = new bool[4];
                        // Records which of the four neighbours, in MyUtility.near_4 order, are
                        // already walls. That pattern picks a one-cell offset for where the
                        // obstacle first appears.
                        for (int i = 0; i < MyUtility.near_4.GetLength(0); i++) {
                            int aimX = x + MyUtility.near_4[i, 0];
                            int aimY = y + MyUtility.near_4[i, 1];
                            ushort aimTile = map.getTile(aimX, aimY);
                            if (Map.isWall(aimTile)) {
                                isWall[i] = true;
                                wallCount++;
                            }
                        }

                        Vector2 offset;
                        offset = new Vector2();
                        // Only two adjacent walls, or three walls, produce an offset. Zero, one or
                        // four walls, or two opposite walls, leave it at zero, so the obstacle
                        // appears on the cell itself.
                        if (wallCount == 2) {
                            if (isWall[0] && isWall[1]) {
                                offset.y = 1;
                            }
                            else if (isWall[1] && isWall[2]) {
                                offset.x = -1;
                            }
                            else if (isWall[2] && isWall[3]) {
                                offset.y = -1;
                            }
                            else if (isWall[3] && isWall[0]) {
                                offset.x = +1;
                            }
                        }
                        else if (wallCount == 3) {
                            // Each three-wall case reuses the offset of a two-wall pair. Open side
                            // 2 gives +y like pair (0,1), open 3 gives −x like (1,2), open 0 gives
                            // −y like (2,3), and open 1 gives +x like (3,0).
                            if (!isWall[2]) {
                                offset.y = 1;
                            }
                            else if (!isWall[3]) {
                                offset.x = -1;
                            }
                            else if (!isWall[0]) {
                                offset.y = -1;
                            }
                            else if (!isWall[1]) {
                                offset.x = 1;
                            }
                        }
                        Vector2 emerge = new Vector2(x, y) + offset;

                        // Only myGame.player, rounded to whole cells, is checked. On the server,
                        // if that player is dead and stands on a cell becoming wall,
                        // NetworkoutOfWallStealth is set.
                        int playerX = Mathf.RoundToInt(myGame.player.pos.x);
                        int playerY = Mathf.RoundToInt(myGame.player.pos.y);
                        if (playerX == x && playerY == y && isServer) {
                            if (myGame.player.isDead) {
                                myGame.player.NetworkoutOfWallStealth = true;
                            }
                        }

                        // The obstacle starts at the offset cell and moves to (x,y). Its time is
                        // LOCATE_TIME plus half of EMERGE_TIME, and onDone later receives the
                        // target cell and the tile.
                        BigObstacle obj = Instantiate(data.bigObstacle, emerge, Quaternion.identity) as BigObstacle;
                        MyWorld.add(obj);
                        obj.targetPos = new Vector2(x, y);
                        obj.time = BigObstacle.LOCATE_TIME+ BigObstacle.EMERGE_TIME * 0.5f;
                        obj.tile = tile;
                        obj.onDone = onBigObstacleDone;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Callback for each BigObstacle: it writes the carried tile into the map array and refreshes
    /// that cell, completing what wall mode began.
    /// </summary>
    void onBigObstacleDone(int x, int y, ushort tile) {
        map.mapIndexArr[x, y] = tile;
        map.refresh(x, y);
    }

    /// <summary>
    /// 建置一個2X2的開放性空間
    /// </summary>
    /// <param name="roomX"></param>
    /// <param name="roomY"></param>
    /// <param name="boxCount"></param>
    void buildRoom(int roomX, int roomY, int boxCount) {
        // Builds one MAP_SIZE-square block for cell (roomX, roomY) of a grid with coordinates 0 to
        // 2, then writes it at roomX·MAP_SIZE, roomY·MAP_SIZE. The block starts as tile 1;
        // corridors and ponds write 0, and cells given an entity get 4.
        ushort[,] mapIndex = new ushort[MapLevelReader.MAP_SIZE, MapLevelReader.MAP_SIZE];
        for (int i = 0; i < MapLevelReader.MAP_SIZE; i++) {
            for (int j = 0; j < MapLevelReader.MAP_SIZE; j++) {
                mapIndex[j, i] = 1;
            }
        }

        int topCorridorY = 0;
        int downCorridorY = MapLevelReader.MAP_SIZE;
        //繪畫廊道
        bool[] drawDirections = new bool[4];
        // A corridor runs only toward existing neighbours. A room on the grid edge gets a half
        // corridor from its centre, so the corridors of adjacent rooms meet at their shared edge.
        drawDirections[0] = roomY < 2;
        drawDirections[1] = roomY > 0;
        drawDirections[2] = roomX > 0;
        drawDirections[3] = roomX < 2;
        int lineTopDown = MapLevelReader.MAP_SIZE / 2;
        int lineLeftRight = MapLevelReader.MAP_SIZE / 2;
        // Vertical corridor: full height for roomY 1, from y = MAP_SIZE/2 to MAP_SIZE for roomY 0,
        // and from y = 0 to MAP_SIZE/2 otherwise. For example, roomY 0 sets drawDirections[0] true
        // and [1] false, so the second branch runs.
        if (drawDirections[0] && drawDirections[1]) {
            topCorridorY = 0;
            downCorridorY = MapLevelReader.MAP_SIZE;
            drawCorridor(lineTopDown, topCorridorY, lineTopDown, downCorridorY, corridorSize, mapIndex);
        }
        else if (drawDirections[0]) {
            downCorridorY = MapLevelReader.MAP_SIZE;
            drawCorridor(lineTopDown, lineLeftRight, lineTopDown, downCorridorY, corridorSize, mapIndex);
        }
        else {
            topCorridorY = 0;
            drawCorridor(lineTopDown, topCorridorY, lineTopDown, lineLeftRight, corridorSize, mapIndex);
        }

        int leftCorridorX = 0;
        int rightCorridorX = MapLevelReader.MAP_SIZE;

        // The horizontal corridor follows the same rule using roomX.
        if (drawDirections[2] && drawDirections[3]) {
            leftCorridorX = 0;
            rightCorridorX = MapLevelReader.MAP_SIZE;
            drawCorridor(leftCorridorX, lineLeftRight, rightCorridorX, lineLeftRight, corridorSize, mapIndex);
        }
        else if (drawDirections[2]) {
            leftCorridorX = 0;
            drawCorridor(leftCorridorX, lineLeftRight, lineTopDown, lineLeftRight, corridorSize, mapIndex);
        }
        else {
            rightCorridorX = MapLevelReader.MAP_SIZE;
            drawCorridor(lineTopDown, lineLeftRight, rightCorridorX, lineLeftRight, corridorSize, mapIndex);
        }

        //正中央是出生點(這邊需要towerzone資訊
        int miX = Mathf.FloorToInt(1.5f);
        int miZ = Mathf.FloorToInt(1.5f);
        bool isZero = roomY == miZ && roomX == miX;

        //小坑
        int pondCount = MyUtility.random(3, 5);
        if (isZero) {
            pondCount = 12;
        }
        for (int i = 0; i < pondCount; i++) {
            int w = MyUtility.random(6, 12);
            int h = MyUtility.random(6, 12);
            // The start leaves a one-cell margin on the low side and keeps x + w within MAP_SIZE −
            // 1, so the rectangle stays inside the array.
            int x = MyUtility.random(1, MapLevelReader.MAP_SIZE - w - 1);
            int y = MyUtility.random(1, MapLevelReader.MAP_SIZE - h - 1);
            for (int j = 0; j < w; j++) {
                for (int l = 0; l < h; l++) {
                    int setX = x + j;
                    int setZ = y + l;
                    mapIndex[setX, setZ] = 0;
                }
            }
        }

        //小島
        int isLandCount = MyUtility.random(1, 4);
        if (isZero) {
            isLandCount = 0;
        }
        for (int i = 0; i < isLandCount; i++) {
            int w = MyUtility.random(1, 6);
            int h = MyUtility.random(1, 6);
            int x = MyUtility.random(1, MapLevelReader.MAP_SIZE - w - 1);
            int y = MyUtility.random(1, MapLevelReader.MAP_SIZE - h - 1);
            for (int j = 0; j < w; j++) {
                for (int l = 0; l < h; l++) {
                    int setX = x + j;
                    int setZ = y + l;
                    mapIndex[setX, setZ] = 1;
                }
            }
        }

        MapEntInfo[,] entIndexArr = new MapEntInfo[MapLevelReader.MAP_SIZE, MapLevelReader.MAP_SIZE];
        ushort boxIndex = data.getEntityIndex("storageBox");

        //物品箱擺放
        int insertCount = 0;
        // Makes up to boxCount·10 random tries. Only a carved cell (0) takes a box, and it becomes
        // 4 so it is not chosen twice. The loop stops once boxCount boxes are placed, so fewer
        // appear if the tries run out, and boxCount 0 places none.
        for (int i = 0; i < boxCount * 10; i++) {
            int randomX = MyUtility.random(0, MapLevelReader.MAP_SIZE);
            int randomY = MyUtility.random(0, MapLevelReader.MAP_SIZE);
            if (mapIndex[randomX, randomY] == 0) {
                mapIndex[randomX, randomY] = 4;
                MapEntInfo entityData = new MapEntInfo();
                entityData.entIndex = boxIndex;
                entIndexArr[randomX, randomY] = entityData;
                insertCount++;
            }
            if (insertCount >= boxCount) {
                break;
            }
        }

        //入口特性造形
        if (isZero) {
            // The spawn room always gets a water well at local cell (12,12), replacing any box
            // already placed there.
            mapIndex[12, 12] = 4;
            MapEntInfo entityData = new MapEntInfo();
            entityData.entIndex = data.getEntityIndex("waterWell");
            entIndexArr[12, 12] = entityData;
        }

        //塞進facility陣列
        List<MapEntInfo> entList = new List<MapEntInfo>();
        // Collects entities row by row, y outer and x inner; empty cells are null and are skipped.
        for (int i = 0; i < MapLevelReader.MAP_SIZE; i++) {
            for (int j = 0; j < MapLevelReader.MAP_SIZE; j++) {
                if (entIndexArr[j, i] != null) {
                    entList.Add(entIndexArr[j, i]);
                }
            }
        }
        //送出去
        ushort[] newMapIndex = new ushort[MapLevelReader.MAP_ARR_SIZE];
        for (int i = 0; i < MapLevelReader.MAP_SIZE; i++) {
            for (int j = 0; j < MapLevelReader.MAP_SIZE; j++) {
                // Flattens to index x + y·MAP_SIZE, the layout that map.set receives.
                int index = j + i * MapLevelReader.MAP_SIZE;
                newMapIndex[index] = mapIndex[j, i];
            }
        }
        MapEntInfo[] entArr = entList.ToArray();
        // Block origin in map cells, cast to byte, so roomX·MAP_SIZE must stay under 256.
        byte mapX = (byte)(roomX * MapLevelReader.MAP_SIZE);
        byte mapY = (byte)(roomY * MapLevelReader.MAP_SIZE);
        //death和generate不會被使用到，所以可以 isFaster可以設成TRUE
        map.set(mapX, mapY, MapLevelReader.MAP_SIZE, newMapIndex, entArr, true);
    }

    /// <summary>
    /// Carves a corrW-wide band of 0 tiles centred on a vertical line (x1 == x2) or a horizontal
    /// line (y1 == y2). It runs from the first coordinate up to, but not including, the second, and
    /// draws nothing if neither condition holds or the second coordinate is not larger.
    /// </summary>
    private void drawCorridor(int x1, int y1, int x2, int y2, int corrW, ushort[,] mapIndex) {
        if (x1 == x2) {
            // corrW / 2 is already integer division (3 / 2 = 1), so with corrW 3 the band spans x1
            // − 1 to x1 + 1.
            int x = x1 - Mathf.FloorToInt(corrW / 2);
            for (int y = y1; y < y2; y++) {
                for (int i = 0; i < corrW; i++) {
                    int setX = x + i;
                    mapIndex[setX, y] = 0;
                }
            }
        }
        else if (y1 == y2) {
            int y = y1 - Mathf.FloorToInt(corrW / 2);
            for (int x = x1; x < x2; x++) {
                for (int i = 0; i < corrW; i++) {
                    int setY = y + i;
                    mapIndex[x, setY] = 0;
                }
            }
        }
    }

    /// <summary>
    /// 第二回合的路線選擇 (呼叫前呼叫設定高度)
    /// </summary>
    public void showRoute(int height = 19) {
        // There is no server check here, but CallRpc_showRoute logs and returns when no server is
        // active.
        CallRpc_showRoute(height);
    }

    /// <summary>
    /// Builds a full tile array in which only the route strip holds real tiles, then writes it to
    /// the map with the teleport entities. The strip covers rows CENTER.y + routeIndex + 1 to + 6.
    /// For example, the default height 19 keeps routeIndex 4, giving rows CENTER.y + 5 to + 10;
    /// heights 23 and 30 use 9 and 11, and any other height falls back to 4.
    /// </summary>
    [ClientRpc]
    private void Rpc_showRoute(int height) {
        ushort[] mapIndexArr = new ushort[Map.ARR_SIZE];
        int routeIndex = 4;
        if (height == 23) { routeIndex = 9; }
        else if (height == 30) { routeIndex = 11; }

        for (int j = 0; j < Map.Z_SIZE; j++) {
            for (int i = 0; i < Map.X_SIZE; i++) {
                int index = Map.getIndex(i, j);

                // 65535 stays in every cell outside the strip's lanes.
                ushort tile = 65535;
                // In the last round, one four-column lane (CENTER.x − 2 to + 1) is filled with
                // tile 16.
                if (myGame.ruleModule.isLastRound()) {
                    if (i >= Map.CENTER.x - 2 && i <= Map.CENTER.x + 1) {
                        if (j >= Map.CENTER.y + routeIndex + 1 && j <= Map.CENTER.y + routeIndex + 6) {
                            tile = 16;
                        }
                    }
                }
                else {
                    // Otherwise three two-column lanes, starting at CENTER.x − 5, + 3 and − 1,
                    // copy the tile found in the same column on row CENTER.y + routeIndex, the row
                    // just before the strip.
                    if (j >= Map.CENTER.y + routeIndex + 1 && j <= Map.CENTER.y + routeIndex + 6) {
                        int aimY = (int)(Map.CENTER.y + routeIndex);
                        if (i >= Map.CENTER.x - 5 && i <= Map.CENTER.x - 4) {
                            tile = map.getTile(i, aimY);
                            if (tile == 2) { tile = 4; } //還原形樣
                            // Tile 2 is swapped for 4 and the UNSTEALTH bit is cleared; the byte
                            // cast also drops any bits above the low eight.
                            tile = (byte)(tile & (~Map.MASK_MAP_TILE_UNSTEALTH));
                        }
                        else if (i >= Map.CENTER.x + 3 && i <= Map.CENTER.x + 4) {
                            tile = map.getTile(i, aimY);
                            if (tile == 2) { tile = 4; } //還原形樣
                            tile = (byte)(tile & (~Map.MASK_MAP_TILE_UNSTEALTH));
                        }
                        else if (i >= Map.CENTER.x - 1 && i <= Map.CENTER.x) {
                            tile = map.getTile(i, aimY);
                            if (tile == 2) { tile = 4; } //還原形樣
                            tile = (byte)(tile & (~Map.MASK_MAP_TILE_UNSTEALTH));
                        }
                        // A 0 sample means the source row had no floor there. Only a warning is
                        // logged, and 0 is still written.
                        if (tile == 0) {
                            Debug.LogWarning("路線選擇的地板取樣不能為0，牆壁下也要放地板");
                        }
                    }
                }
                mapIndexArr[index] = tile;
            }
        }

        MapEntInfo[] entInfos;
        MapEntInfo entInfo;
        // Last round: a single last-round teleport on the final strip row of the middle lane.
        if (myGame.ruleModule.isLastRound()) {
            entInfos = new MapEntInfo[1];
            entInfo = new MapEntInfo();
            entInfo.entIndex = data.getEntityData(data.lastTeleport).index;
            entInfo.x = (byte)(Map.CENTER.x - 1);
            entInfo.y = (byte)(Map.CENTER.y + routeIndex + 6);
            entInfos[0] = entInfo;
        }
        else {
            entInfos = new MapEntInfo[6];
            entInfo = new MapEntInfo();
            // Each lane gets the teleport the rule module picks for its element (forest left, ice
            // right, rock middle) on the strip's last row. It also gets a dummyTip_ReadLineR
            // entity one column right and four rows earlier.
            LevelElement level = myGame.ruleModule.searchSurplusMap(LevelElement.forest);
            entInfo.entIndex = data.getEntityData(data.teleportName[(int)level]).index;
            entInfo.x = (byte)(Map.CENTER.x - 5);
            entInfo.y = (byte)(Map.CENTER.y + routeIndex + 6);
            entInfos[0] = entInfo;

            entInfo = new MapEntInfo();
            level = myGame.ruleModule.searchSurplusMap(LevelElement.ice);
            entInfo.entIndex = data.getEntityData(data.teleportName[(int)level]).index;
            entInfo.x = (byte)(Map.CENTER.x + 3);
            entInfo.y = (byte)(Map.CENTER.y + routeIndex + 6);
            entInfos[1] = entInfo;

            entInfo = new MapEntInfo();
            level = myGame.ruleModule.searchSurplusMap(LevelElement.rock);
            entInfo.entIndex = data.getEntityData(data.teleportName[(int)level]).index;
            entInfo.x = (byte)(Map.CENTER.x - 1);
            entInfo.y = (byte)(Map.CENTER.y + routeIndex + 6);
            entInfos[2] = entInfo;

            entInfo = new MapEntInfo();
            entInfo.entIndex = data.getEntityData("dummyTip_ReadLineR").index;
            entInfo.x = (byte)(Map.CENTER.x - 5 + 1);
            entInfo.y = (byte)(Map.CENTER.y + routeIndex + 6 - 4);
            entInfos[3] = entInfo;

            entInfo = new MapEntInfo();
            entInfo.entIndex = data.getEntityData("dummyTip_ReadLineR").index;
            entInfo.x = (byte)(Map.CENTER.x + 3 + 1);
            entInfo.y = (byte)(Map.CENTER.y + routeIndex + 6 - 4);
            entInfos[4] = entInfo;

            entInfo = new MapEntInfo();
            entInfo.entIndex = data.getEntityData("dummyTip_ReadLineR").index;
            entInfo.x = (byte)(Map.CENTER.x - 1 + 1);
            entInfo.y = (byte)(Map.CENTER.y + routeIndex + 6 - 4);
            entInfos[5] = entInfo;

            // Before writing, buildings in a 32 × 11 rectangle starting at CENTER.x − 15, CENTER.y
            // + routeIndex + 5 are removed so the lanes are clear. The last-round branch does not
            // do this.
            map.destroyRectBuilding((byte)(Map.CENTER.x - 15)
            , (byte)(Map.CENTER.y + routeIndex + 5), 32, 11, false);
        }

        // Origin (0,0), with the same size literal as Rpc_setupLevel.
        map.set(0, 0, 76, mapIndexArr, entInfos, false);
    }


    /// <summary>
    /// Chooses a store level by the rule module's element and loads it with isBattle false, so
    /// onSetLevel is not called. It goes through setupLevel, so only a call on the server has any
    /// effect.
    /// </summary>
    public void gotoMarket() {
        string levelMarketName;
        switch (myGame.ruleModule.levelElement) {
            case LevelElement.forest:
                levelMarketName = "store_grassOneway";
                break;
            case LevelElement.ice:
                levelMarketName = "store_grassOneway";
                break;
            case LevelElement.rock:
                levelMarketName = "store_grassOneway";
                break;
            default:
                levelMarketName = "store_grassOneway";
                break;
        }
        setupLevel(levelMarketName, false);
    }

    /// <summary>
    /// 建置迷宮專用 (幫忙建置小怪物 店面 祭壇 )
    /// </summary>
    public void setupMaze() {
        // Builds a random maze on this instance only, without an RPC. Steps: fill the map with
        // tile 18, mark tower-route rectangles as tile 2, build a wall mask for the core, open a
        // start area around CENTER, label the open regions, carve tunnels to the centre and
        // between regions, then flag walls and place the altar and store.
        myGame.world.destroyAll(true);
        map.destroyAllBuilding(true);

        ushort[] mapIndexArr = new ushort[Map.ARR_SIZE];
        //初始化地圖為樹，預設給聖殿的路線空間
        for (int i = 0; i < mapIndexArr.Length; i++) {
            mapIndexArr[i] = 18;
        }

        // The core square grows with player count: side 20 + 4 per player, so 4 players give 36,
        // centred on CENTER.
        int edge = 20 + myGame.playerInfos.Length * 4;
        //聖殿的路線 (Room 1 The tower route)
        bool[] isWall = getRandomRoom(2, 6, 2, 6, 12);
        for (int i = 0; i < Map.ARR_SIZE; i++) {
            if (isWall[i]) { mapIndexArr[i] = 2; }
        }

        //迷宮核心地圖 (Room 2 Default all wall, leave a range for room**)
        isWall = new bool[Map.ARR_SIZE];
        // The core mask starts as the inverse of one random-room set inside the core square. Every
        // cell not covered becomes wall, including all cells outside the square.
        bool[] roomWall = getRandomRoom(4, 4, 4, 4, 1, new Rect(Map.CENTER.x - edge / 2, Map.CENTER.y - edge / 2, edge, edge));
        for (int i = 0; i < Map.ARR_SIZE; i++) {
            if (!roomWall[i]) { isWall[i] = true; }
        }

        //再次覆蓋感覺可以產生更加複雜的路線(莊生樹圖法**)
        roomWall = getRandomRoom(4, 4, 4, 4, 1, new Rect(Map.CENTER.x - edge / 2, Map.CENTER.y - edge / 2, edge, edge));
        for (int i = 0; i < Map.ARR_SIZE; i++) {
            if (roomWall[i]) { isWall[i] = true; }
        }

        //入口開闊地(Room 3 The start room should be corridor)
        for (int j = 0; j < Map.Z_SIZE; j++) {
            for (int i = 0; i < Map.X_SIZE; i++) {
                if (i >= Map.CENTER.x - 4) {
                    if (i <= Map.CENTER.x + 4) {
                        if (j >= Map.CENTER.y - 4) {
                            if (j <= Map.CENTER.y + 4) {
                                int index = Map.getIndex(i, j);
                                isWall[index] = false;
                            }
                        }
                    }
                }
            }
        }

        //將牆壁和房間分開
        byte[] roomIndexArr = new byte[Map.ARR_SIZE];
        // scanRoomIndex returns one more than the last label used. Labels 2 to roomCount − 1 are
        // therefore the regions besides the first, and roomCount > 2 means at least one exists.
        // Labels are not updated as tunnels are opened, so both passes below see the regions found
        // before any carving.
        int roomCount = scanRoomIndex(roomIndexArr, isWall);
        if (roomCount > 2) {
            //判定房間數 /* 通道不包含於Room Count */
            int roomTotal = roomCount - 2; //整個關卡的Room數量 /* 但不包含條通道 */
            int roomIndex = 2; //每個通道是由該區域的隨機一個間
            List<int> roomArrIndex = new List<int>();
            // First pass: for each further region a random cell is picked. From each of its eight
            // neighbours in the same region, a straight line to the matching neighbour of CENTER
            // is opened, giving a tunnel up to three cells wide into the start area.
            for (int k = 0; k < roomTotal; k++) {
                for (int i = 0; i < Map.ARR_SIZE; i++) {
                    if (roomIndexArr[i] == roomIndex) {
                        roomArrIndex.Add(i);
                    }
                }

                int randomIndex = roomArrIndex[MyUtility.random(0, roomArrIndex.Count)];
                Vector2 startPos = Map.getPos(randomIndex);

                for (int i = 0; i < 8; i++) {
                    int lineX = (int)startPos.x + MyUtility.near_8[i, 0];
                    int lineY = (int)startPos.y + MyUtility.near_8[i, 1];
                    if (roomIndexArr[Map.getIndex(lineX, lineY)] == roomIndex) {
                        Vector2 endPos = Map.CENTER + new Vector2(MyUtility.near_8[i, 0], MyUtility.near_8[i, 1]);
                        Vector2[] lineSet = MyUtility.findLine(new Vector2(lineX, lineY), endPos);
                        for (int j = 0; j < lineSet.Length; j++) {
                            int index = Map.getIndex((int)lineSet[j].x, (int)lineSet[j].y);
                            isWall[index] = false;
                        }
                    }
                }
                roomArrIndex.Clear();
                roomIndex += 1;
            }
        }

        if (roomCount > 2) {
            //判定房間數 /* 通道不包含於Room Count */
            int roomTotal = roomCount - 2; //整個關卡的Room數量 /* 但不包含條通道 */
            int roomIndex = 2; //每個通道是由該區域的隨機一個間
            List<int> roomArrIndex = new List<int>();
            // Second pass: for each region a random start cell is chosen and one random cell is
            // sampled from every labelled region. The closest sample from a different region is
            // then linked back to the start cell with the same eight-line tunnel. With only one
            // further region, no other exists, connectIndex stays 0 and nothing is carved.
            for (int k = 0; k < roomTotal; k++) {
                List<int> allRoomArrIndex = new List<int>();
                for (int i = 0; i < Map.ARR_SIZE; i++) {
                    if (roomIndexArr[i] == roomIndex) {
                        allRoomArrIndex.Add(i);
                    }
                }

                int randomIndex = allRoomArrIndex[MyUtility.random(0, allRoomArrIndex.Count)];
                Vector2 startPos = Map.getPos(randomIndex);
                allRoomArrIndex.Clear();

                //找尋列陣
                List<Vector2> roomSet = new List<Vector2>();
                for (int i = 0; i < roomTotal; i++) {
                    for (int j = 0; j < Map.ARR_SIZE; j++) {
                        if (roomIndexArr[j] == i + 2) {
                            roomArrIndex.Add(j);
                        }
                    }
                    int hasRuleRoomArrIndex = roomArrIndex[MyUtility.random(0, roomArrIndex.Count)];
                    Vector2 hasRulePos = Map.getPos(hasRuleRoomArrIndex);
                    roomSet.Add(hasRulePos);
                    roomArrIndex.Clear();
                }

                //找尋最近的pr點
                byte connectIndex = 0;
                float maxRange = Mathf.Infinity;
                Vector2 nearRoom = Vector2.zero;
                for (int i = 0; i < roomSet.Count; i++) {
                    float distance = Vector2.Distance(startPos, roomSet[i]);
                    // i + 2 is the label of roomSet[i]; skipping the region's own label keeps it
                    // from linking to itself.
                    if (distance < maxRange && i + 2 != roomIndex) {
                        maxRange = distance;
                        nearRoom = roomSet[i];
                        connectIndex = (byte)(i + 2);
                    }
                }

                //建置通道
                for (int i = 0; i < 8 && connectIndex != 0; i++) {
                    int lineX = (int)nearRoom.x + MyUtility.near_8[i, 0];
                    int lineY = (int)nearRoom.y + MyUtility.near_8[i, 1];
                    if (roomIndexArr[Map.getIndex(lineX, lineY)] == connectIndex) {
                        Vector2 endPos = startPos + new Vector2(MyUtility.near_8[i, 0], MyUtility.near_8[i, 1]);
                        Vector2[] lineSet = MyUtility.findLine(new Vector2(lineX, lineY), endPos);
                        for (int j = 0; j < lineSet.Length; j++) {
                            int index = Map.getIndex((int)lineSet[j].x, (int)lineSet[j].y);
                            isWall[index] = false;
                        }
                    }
                }
                roomIndex += 1;
            }
        }

        // Walls are not separate tiles here: the UNSTEALTH bit is ORed into the existing tile.
        for (int i = 0; i < Map.ARR_SIZE; i++) {
            if (isWall[i]) {
                mapIndexArr[i] |= Map.MASK_MAP_TILE_UNSTEALTH;
            }
        }
        List<MapEntInfo> entInfoList = new List<MapEntInfo>();

        //祭壇
        MapEntInfo entData = new MapEntInfo();
        // The altar sits exactly on CENTER, inside the opened start area.
        entData.entIndex = data.getEntityData("altar").index;
        entData.x = (byte)Map.CENTER.x;
        entData.y = (byte)Map.CENTER.y;
        entInfoList.Add(entData);

        //商店
        int storeX;
        int storeY;
        // The store is added only when getWallCorner reports a spot.
        if (getWallCorner(0, mapIndexArr, out storeX, out storeY)) {
            entData = new MapEntInfo();
            entData.entIndex = data.getEntityData("storeMan").index;
            entData.x = (byte)storeX;
            entData.y = (byte)storeY;
            entInfoList.Add(entData);
        }

        map.setFloorTexture(2);
        map.set(0, 0, Map.X_SIZE, mapIndexArr, entInfoList.ToArray(), true);
    }

    /// <summary>
    /// 尋找牆壁的轉角
    /// </summary>
    /// <param name="dir"></param>
    /// <returns></returns>
    bool getWallCorner(int dir, ushort[] mapIndexArr, out int x, out int y) {
        x = -1;
        y = -1;
        List<int> xSet = new List<int>();
        List<int> ySet = new List<int>();

        //左下對右上
        if (dir == 0) {
            int oldIndex;
            int index;
            //找尋地圖中最多的for X
            for (int x1 = 0; x1 < Map.X_SIZE; x1++) {
                for (int y1 = 0; y1 < Map.Z_SIZE; y1++) {
                    int setIndex = Map.getIndex(x1, y1);
                    if (!Map.isWall(mapIndexArr[setIndex])) {
                        xSet.Add(x1);
                        break;
                    }
                }
            }

            // Returns false only when every column is wall.
            if (xSet.Count == 0) {
                return false;
            }

            //找尋地圖中最早出現的牆壁
            int storeX = xSet[MyUtility.random(0, xSet.Count)];
            index = Map.getIndex(storeX, 0);
            for (int y1 = 0; y1 < Map.Z_SIZE - 1; y1++) {
                oldIndex = index;
                index = Map.getIndex(storeX, y1 + 1);
                if (!Map.isWall(mapIndexArr[oldIndex]) && Map.isWall(mapIndexArr[index])) {
                    ySet.Add(y1);
                }
            }

            int storeY = ySet[MyUtility.random(0, ySet.Count)];
            x = storeX;
            y = storeY;
        }

        return true;
    }

    /// <summary>
    /// 隨機抽取一個重地
    /// </summary>
    /// <returns></returns>
    private bool[] getRandomRoom(int wMin, int wMax, int hMin, int hMax, int count, Rect worldRect = new Rect()) {
        // Returns a mask marking the cells covered by random rectangles inside worldRect. There
        // are 3 + player count rectangles, for example 7 with four players.
        bool[] isWall = new bool[Map.ARR_SIZE];

        //定義範圍
        if (worldRect == new Rect()) {
            worldRect = new Rect(1, 1, Map.X_SIZE - 2, Map.Z_SIZE - 2);
        }
        int xRange = (int)worldRect.x;
        int zRange = (int)worldRect.y;
        int wRange = (int)worldRect.width;
        int hRange = (int)worldRect.height;

        int generaterH = 3 + myGame.playerInfos.Length;
        //佈建
        for (int k = 0; k < generaterH; k++) {
            int w = MyUtility.random(wMin, wMax);
            int h = MyUtility.random(hMin, hMax);
            // Start positions keep each rectangle's far edge within worldRect's x + width and y +
            // height.
            int x = MyUtility.random(xRange, xRange + wRange - w);
            int y = MyUtility.random(zRange, zRange + hRange - h);

            for (int j = 0; j < h; j++) {
                for (int i = 0; i < w; i++) {
                    int setX = i + x;
                    int setZ = j + y;
                    int index = Map.getIndex(setX, setZ);
                    isWall[index] = true;
                }
            }
        }

        return isWall;
    }

    /// <summary>
    /// 為每個地磚打上編號，並且返回房間數量
    /// </summary>
    /// <returns></returns>
    private int scanRoomIndex(byte[] roomIndexArr, bool[] isWall) {
        // Labels 4-connected non-wall cells by region. Label 1 goes to the region flooded from the
        // middle cell, and that cell gets label 1 even if it is wall. Then labels 2 and up go to
        // each unvisited open cell's region in array order, while wall cells never reached keep 0.
        byte roomIndex = 1;
        bool[] hasScan = new bool[roomIndexArr.Length];
        int index = Map.getIndex(Map.X_SIZE / 2, Map.Z_SIZE / 2);
        _scanRoomIndex(index, roomIndex, roomIndexArr, isWall, hasScan);
        roomIndex += 1;
        for (int i = 0; i < roomIndexArr.Length; i++) {
            if (isWall[i] || hasScan[i]) { continue; }
            _scanRoomIndex(i, roomIndex, roomIndexArr, isWall, hasScan);
            roomIndex += 1;
        }
        // Returns the next unused label; a map whose only open region is the middle one returns 2.
        return roomIndex;
    }

    /// <summary>
    /// Recursive depth-first fill: marks the cell, then recurses into each in-bounds 4-neighbour
    /// that is open and not yet scanned. Recursion depth grows with region size.
    /// </summary>
    private void _scanRoomIndex(int index, byte roomIndex, byte[] roomIndexArr, bool[] isWall, bool[] hasScan) {
        roomIndexArr[index] = roomIndex;
        hasScan[index] = true;
        Vector2 pos = Map.getPos(index);
        int x = (int)pos.x;
        int y = (int)pos.y;

        for (int i = 0; i < 4; i++) {
            int innerX = x + MyUtility.near_4[i, 0];
            int innerY = y + MyUtility.near_4[i, 1];
            if (innerX < 0 || innerY < 0 ||
                innerX >= Map.X_SIZE || innerY >= Map.Z_SIZE) { continue; }
            int innerIndex = Map.getIndex(innerX, innerY);
            if (isWall[innerIndex] || hasScan[innerIndex]) { continue; }
            _scanRoomIndex(innerIndex, roomIndex, roomIndexArr, isWall, hasScan);
        }
    }
    #endregion

    #region UNET 
    private void UNetVersion() {

    }

    /// <summary>
    /// Server-only sender. It writes a message header, this RPC's hash id and the object's netId,
    /// then the arguments in the order InvokeRpcRpc_setupLevel reads them (string, then bool);
    /// changing either side means changing both.
    /// </summary>
    public void CallRpc_setupLevel(string levelName, bool isBattle) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function Rpc_setupLevel called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpc_setupLevel);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);

        networkWriter.Write(levelName);
        networkWriter.Write(isBattle);
        // Sent on channel 0.
        this.SendRPCInternal(networkWriter, 0, "Rpc_setupLevel");
    }

    /// <summary>
    /// Client-side handler registered in the static constructor. It reads the arguments in write
    /// order and runs Rpc_setupLevel on the receiving object.
    /// </summary>
    protected static void InvokeRpcRpc_setupLevel(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkClient.active) {
            Debug.LogError("RPC Rpc_setupLevel called on server.");
            return;
        }
        ((MapLevel)obj).Rpc_setupLevel(reader.ReadString(), reader.ReadBoolean());
    }


    /// <summary>
    /// Same pattern for showRoute. height is written as a packed uint and cast back to int on read,
    /// so negative values still round-trip.
    /// </summary>
    public void CallRpc_showRoute(int height) {
        if (!NetworkServer.active) {
            Debug.LogError("RPC Function Rpc_showRoute called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpc_showRoute);
        networkWriter.Write(base.GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)height);
        SendRPCInternal(networkWriter, 0, "Rpc_showRoute");
    }

    protected static void InvokeRpcRpc_showRoute(NetworkBehaviour obj, NetworkReader reader) {
        if (!NetworkClient.active) {
            Debug.LogError("RPC Rpc_showRoute called on server.");
            return;
        }
        ((MapLevel)obj).Rpc_showRoute((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Hash ids that identify each RPC. The static constructor registers them and each Call method
    /// writes them, so both ends must use the same values.
    /// </summary>
    private static int kRpcRpc_setupLevel = 714550568;
    private static int kRpcRpc_showRoute = 2091499275;

    /// <summary>
    /// This class syncs no state of its own; result stays false, so the return value equals the
    /// base call's.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
        bool result = default(bool);
        bool result2 = base.OnSerialize(writer, forceAll);
        return result || result2;
    }
    /// <summary>
    /// Only the base class state is read.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState) {
        base.OnDeserialize(reader, initialState);
    }
    #endregion
}
