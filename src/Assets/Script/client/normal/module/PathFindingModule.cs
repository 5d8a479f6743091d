/*
 * Finds walkable routes across a fixed 76 by 76 tile grid. refreshObstacleArr must run before any
 * query: it takes the map module's tile-index and move-cost tables and derives the blocked and
 * near-wall flags that the line checks and the search read. find first tries a straight corridor
 * test, checkIsUnimpeded_tube, which runs checkIsUnimpeded on both edges of the corridor, and
 * falls back to an A* search over eight neighbours only when that fails. While currUnimpedPath is
 * set, the sampled line cells and their blocked flags are stored there for UnimpedPathDebug.draw
 * to show as gizmos.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Wintellect.PowerCollections;

public class PathFindingModule : NetModuleBase
{
    /// <summary>
    /// Tells checkIsUnimpeded which debug slot to fill: 1 for the left edge, 2 for the right, 0 for
    /// none.
    /// </summary>
    private int _unimpedPathIndex;
    /// <summary>
    /// Optional debug sink; while it is null, checkIsUnimpeded records nothing.
    /// </summary>
    public UnimpedPathDebug currUnimpedPath;

    /// <summary>
    /// Indexed [x, y]. A tile is blocked when its map index has the lowest bit set or the map's
    /// first obstacle layer is positive.
    /// </summary>
    private bool[,] obstacleArr = new bool[76, 76];
    /// <summary>
    /// Only tiles 1 to 74 on each axis are computed, so the outer ring stays false.
    /// </summary>
    private bool[,] isNearWall = new bool[76, 76];
    /// <summary>
    /// Replaced on each refresh by the map module's own arrays, which are then shared by reference,
    /// so later edits in the map module are seen here.
    /// </summary>
    private ushort[,] mapIndexArr = new ushort[76, 76];
    private int[,] moveCostArr = new int[76, 76];

    /// <summary>
    /// Treats the mover as a body one unit wide. It tests two parallel segments offset 0.5 to each
    /// side of the move, and the move is clear only if both are. Example: from (0,0) to (4,0) gives
    /// dl = (0,0.5) and dr = (0,-0.5), so the edges run along y = 0.5 and y = -0.5.
    /// </summary>
    public bool checkIsUnimpeded_tube(Vector2 from, Vector2 to, bool checkLava = false)
    {
        Vector2 d = to - from;
        d = d.normalized * 0.5f;    // 0.5半径
        Vector2 dl = Quaternion.Euler(0, 0, 90) * d;
        Vector2 dr = Quaternion.Euler(0, 0, -90) * d;


        Vector2 fromL = from + dl;
        Vector2 toL = to + dl;

        Vector2 fromR = from + dr;
        Vector2 toR = to + dr;

        // Both edges are always tested, even when the left one fails, so the debug view gets both
        // lines. The index goes back to 0 afterwards so that later direct calls record nothing.
        _unimpedPathIndex = 1;
        bool l = checkIsUnimpeded(fromL.x, fromL.y, toL.x, toL.y, checkLava);
        _unimpedPathIndex = 2;
        bool r = checkIsUnimpeded(fromR.x, fromR.y, toR.x, toR.y, checkLava);
        _unimpedPathIndex = 0;
        return l && r;
    }

    /*
     * A*寻路
     */

    private class Grid : System.IComparable<Grid>
    {
        public Grid parent;
        /// <summary>
        /// Index into MyUtility.near_8 of the step that reached this cell, used to pull each
        /// waypoint back half a step when the path is rebuilt.
        /// </summary>
        public int fromIndex;
        public int x;
        public int y;
        /// <summary>
        /// Cost so far: 10 per straight step and 14 per diagonal, roughly 10 times the square root
        /// of 2.
        /// </summary>
        public int g;
        public int h;
        public Vector2 v { get { return new Vector2(x, y); }}
        /// <summary>
        /// Orders by f = g + h, so the first element of the ordered set is the cheapest open cell.
        /// </summary>
        public int CompareTo(Grid other)
        {
            return (g + h).CompareTo(other.g + other.h);
        }
    }

    /// <param name="checkLava">是否检测熔岩</param>
    private bool checkIsUnimpeded(float x0, float y0, float x1, float y1, bool checkLava = false)
    {
        //快速处理
        int from, to;
        //这是ok的
        if (x0 == x1)
        {
            // Vertical case. Only the tiles strictly between the truncated endpoints are tested.
            // Example: y0 = 2.7 and y1 = 6.2 give from 2 and to 6, so rows 3, 4 and 5 are checked.
            // With checkLava set, lava or any nonzero move cost also blocks the line.
            if (y0 < y1) { from = (int)y0; to = (int)y1; }
            else { from = (int)y1; to = (int)y0; }
            for (int y = from + 1; y < to; y++)
            {
                if (obstacleArr[(int)(x0), y] || (checkLava && (Map.isLava(mapIndexArr[(int)(x0), y]) || moveCostArr[(int)(x0), y] != 0)))
                {
                    return false;
                }
            }

        }//这是ok的
        else if (y0 == y1)
        {
            // Horizontal case, with the same exclusive range and the same rules as the vertical
            // one.
            if (x0 < x1) { from = (int)x0; to = (int)x1; }
            else { from = (int)x1; to = (int)x0; }
            for (int x = from + 1; x < to; x++)
            {
                if (obstacleArr[x, (int)y0] || (checkLava && (Map.isLava(mapIndexArr[x, (int)y0]) || moveCostArr[x, (int)y0] != 0)))
                {
                    return false;
                }
            }
        }
        else
        {
            // Scales the coordinates by 4 so that findLine, which takes integers, draws the line
            // at quarter-tile resolution.
            x0 *= 4; x1 *= 4;
            y0 *= 4; y1 *= 4;
            //调试系统
            Vector2[] line = MyUtility.findLine((int)x0, (int)y0, (int)x1, (int)y1);
            if (currUnimpedPath != null)
            {
                if (_unimpedPathIndex == 1)
                {
                    currUnimpedPath.unimpedPathA = line;
                    currUnimpedPath.unimpedPathA_obs = new bool[line.Length];
                }
                if (_unimpedPathIndex == 2)
                {
                    currUnimpedPath.unimpedPathB = line;
                    currUnimpedPath.unimpedPathB_obs = new bool[line.Length];
                }
            }
            // A blocked sample does not stop the loop. Every sample is visited so that each
            // blocked one can be flagged for debugging, and the result is decided after the loop.
            bool finish = false;
            // The first and last samples, the endpoints, are skipped.
            for (int i = 1; i < line.Length - 1; i++)
            {
                // Maps a quarter-tile sample back to the nearest tile. Example: sample 10 gives
                // 10/4 + 0.5 = 3, which floors to tile 3.
                int mapX = Mathf.FloorToInt(line[i].x / 4f + 0.5f);
                int mapY = Mathf.FloorToInt(line[i].y / 4f + 0.5f);
                // Leaving the grid fails at once, before any array is indexed with the
                // out-of-range tile.
                if (isPastGrid(mapX, mapY))
                {
                    return false;
                }
                if (checkLava)
                {
                    if (Map.isLava(mapIndexArr[mapX, mapY]))
                    {
                        if (currUnimpedPath != null)
                        {
                            if (_unimpedPathIndex == 1)
                            {
                                currUnimpedPath.unimpedPathA_obs[i] = true;
                            }
                            if (_unimpedPathIndex == 2)
                            {
                                currUnimpedPath.unimpedPathB_obs[i] = true;
                            }
                        }
                        finish = true;
                    }
                    if (moveCostArr[mapX, mapY] != 0)
                    {
                        if (currUnimpedPath != null)
                        {
                            if (_unimpedPathIndex == 1)
                            {
                                currUnimpedPath.unimpedPathA_obs[i] = true;
                            }
                            if (_unimpedPathIndex == 2)
                            {
                                currUnimpedPath.unimpedPathB_obs[i] = true;
                            }
                        }
                        finish = true;
                    }
                }
                if (obstacleArr[mapX, mapY])
                {
                    if (currUnimpedPath != null)
                    {
                        if (_unimpedPathIndex == 1)
                        {
                            currUnimpedPath.unimpedPathA_obs[i] = true;
                        }
                        if (_unimpedPathIndex == 2)
                        {
                            currUnimpedPath.unimpedPathB_obs[i] = true;
                        }
                    }
                    finish = true;
                }
            }
            if (finish)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Must run after the map module has built its arrays and before find or the line checks.
    /// </summary>
    public void refreshObstacleArr()
    {
        MapModule mapModule = myGame.mapModule;
        mapIndexArr = mapModule.mapIndexArr;
        moveCostArr = mapModule.moveCostArr;

        var o = mapModule.obstacleArr;
        for (int y = 0; y < 76; y++)
        {
            for (int x = 0; x < 76; x++)
            {
                // Bit 1 of the tile index counts as blocking, as well as the map's own obstacle
                // layer.
                var has_mapIndexFlag = (mapIndexArr[x, y] & 1) > 0;
                var has_mapObs = o[x, y, 0] > 0;
                obstacleArr[x, y] = has_mapIndexFlag || has_mapObs;
            }
        }
        //确定是否接近墙角
        for (int y = 1; y < 75; y++)
        {
            // Skips the outer ring so that every neighbour x1 and y1 stays inside the array.
            for (int x = 1; x < 75; x++)
            {
                bool near8 = false;
                for (int i = 0; i < 8; i++)
                {
                    int x1 = x + MyUtility.near_8[i, 0];
                    int y1 = y + MyUtility.near_8[i, 1];
                    near8 = obstacleArr[x1, y1];
                    // Stops at the first blocked neighbour.
                    if (near8) break;
                }
                isNearWall[x, y] = near8;
            }
        }
    }

    // Past the grid (beyond the walls that the lava took) is wall, as MapModule.getTile has it.
    static bool isPastGrid(int x, int y)
    {
        return x < 0 || y < 0 || x >= 76 || y >= 76;
    }

    /// <summary>
    /// Returns null when either end, rounded to the nearest tile, lies off the grid, when the goal
    /// tile is blocked, or when the search runs out of cells. Otherwise it returns waypoints from
    /// just past the start up to and including to.
    /// </summary>
    public Vector2[] find(Vector2 from, Vector2 to, bool checkLava = false)
    {
        if (isPastGrid(Mathf.RoundToInt(from.x), Mathf.RoundToInt(from.y)) || isPastGrid(Mathf.RoundToInt(to.x), Mathf.RoundToInt(to.y))
            || obstacleArr[Mathf.RoundToInt(to.x), Mathf.RoundToInt(to.y)])
        {
            return null;
        }
        // The straight shortcut is taken only when the corridor is also free of lava and move-cost
        // tiles, and then it returns the single waypoint to.
        if (checkIsUnimpeded_tube(from, to, true))
        {
            return new Vector2[] { to };
        }
        MapModule mapModule = myGame.mapModule;
        

        int[,] moveCostArr = mapModule.moveCostArr;
        var openList = new OrderedSet<Grid>();
        // A cell is closed as soon as it is queued rather than when it is expanded, so each cell
        // enters the open list once and keeps the first cost found for it.
        bool[,] closeSet = new bool[76, 76];
        Grid grid = new Grid();
        grid.x = Mathf.RoundToInt(from.x);
        grid.y = Mathf.RoundToInt(from.y);
        closeSet[grid.x, grid.y] = true;
        int tx = Mathf.RoundToInt(to.x);
        int ty = Mathf.RoundToInt(to.y);
        openList.Add(grid);
        while (true)
        {
            if (openList.Count == 0)
            {
                return null;
            }

            Grid currGrid = openList.RemoveFirst();
            if (currGrid.x == tx && currGrid.y == ty)
            {
                List<Vector2> vs = new List<Vector2>();
                vs.Add(to);
                currGrid = currGrid.parent;
                while (currGrid != null)
                {
                    Vector2 vn = new Vector2();
                    // Each waypoint is the cell pulled back by half of the step that reached it,
                    // which is the midpoint of the crossed edge. Example: a cell at (5,3) reached
                    // by step (1,0) yields (4.5,3).
                    vn.x = MyUtility.near_8[currGrid.fromIndex, 0] * 0.5f;
                    vn.y = MyUtility.near_8[currGrid.fromIndex, 1] * 0.5f;
                    vs.Add(currGrid.v - vn);
                    currGrid = currGrid.parent;
                }
                // The last entry comes from the start cell, which has no parent. It is dropped,
                // and the list is reversed so that the path runs from the start to to.
                vs.RemoveAt(vs.Count - 1);
                Vector2[] vss = vs.ToArray();
                System.Array.Reverse(vss);
                return vss;
            }
            else
            {
                for (int j = 0; j < 8; j++)
                {
                    int x = currGrid.x + MyUtility.near_8[j, 0];
                    int y = currGrid.y + MyUtility.near_8[j, 1];
                    if (x < 0 || y < 0 || x >= 76 || y >= 76)
                    {
                        continue;
                    }
                    if (obstacleArr[x, y])
                    {
                        continue;
                    }
                    if (closeSet[x, y])
                    {
                        continue;
                    }
                    // Odd near_8 indices count as diagonals. A diagonal is refused when either
                    // orthogonal tile it passes is blocked, so paths never cut a wall corner.
                    bool isOblique = (j & 1) > 0;
                    if (isOblique)
                    {
                        if (obstacleArr[currGrid.x, y] || obstacleArr[x, currGrid.y])
                        {
                            continue;
                        }
                    }
                    Grid grid1 = new Grid();
                    grid1.parent = currGrid;
                    grid1.fromIndex = j;
                    grid1.x = x;
                    grid1.y = y;
                    grid1.g = currGrid.g + (isOblique ? 14 : 10);
                    float h = distance(new Vector2(x, y), to);
                    ushort mapIndex = mapIndexArr[x, y];
                    var isLava = Map.isLava(mapIndex);
                    // h is the distance to to times 10, matching the 10 and 14 step costs, plus
                    // the tile's move cost, 12 near a wall and 100 on lava. These penalties steer
                    // the search away from such tiles without forbidding them. Example: 3.2 tiles
                    // away, on lava next to a wall, with move cost 0, gives 32 + 0 + 12 + 100 =
                    // 144.
                    grid1.h = Mathf.RoundToInt(h * 10) + moveCostArr[x, y] + (isNearWall[x,y] ? 12: 0) + (isLava ? 100 : 0);

                    openList.Add(grid1);
                    closeSet[x, y] = true;
                }
            }
        }
    }

    protected override void onDrawGizmos()
    {
        base.onDrawGizmos();
        // Draws only for the main camera, so other cameras such as the scene view get nothing.
        if (Camera.current != Camera.main) { return; }
        if (DebugModule.info.showGridBuilding)
        {
            for (int y = 0; y < 76; y++)
            {
                for (int x = 0; x < 76; x++)
                {
                    // Shows each blocked tile as a translucent red unit cube at z = -5.
                    if (obstacleArr != null && obstacleArr[x, y])
                    {
                        Gizmos.color = new Color(1, 0, 0, 0.2f);
                        Gizmos.DrawCube(new Vector3(x, y, -5), new Vector3(1, 1, 1));
                    }
                }
            }
        }
        if (DebugModule.info.showPathFinding)
        {
        }
    }

    void UNetVersion() { }

    /// <summary>
    /// This module adds no synced fields, so the result only reflects what the base class wrote.
    /// </summary>
    override public bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool wroteSyncVar = false;
        bool baseWroteSyncVar = base.OnSerialize(writer, forceAll);
        return wroteSyncVar || baseWroteSyncVar;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
}

/// <summary>
/// Holds the quarter-tile sample lines from the last corridor check and a blocked flag per sample.
/// draw shows each sample as a quarter-size cube, blue when blocked and yellow otherwise.
/// </summary>
public class UnimpedPathDebug
{
    public Vector2[] unimpedPathA;
    public Vector2[] unimpedPathB;
    public bool[] unimpedPathA_obs;
    public bool[] unimpedPathB_obs;

    public void draw()
    {
        var arr = unimpedPathA;
        var obs = unimpedPathA_obs;
        if (arr != null)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                Color color;
                // obs is indexed in step with arr. checkIsUnimpeded creates both together with the
                // same length, and it never flags the endpoints, so those always show yellow.
                if (obs[i])
                {
                    color = Color.blue;
                }
                else
                {
                    color = Color.yellow;
                }
                color.a = 0.5f;
                Gizmos.color = color;
                // Samples are in quarter-tile units. Dividing by 4 returns them to tile units, and
                // 0.125 centres the cube in its quarter cell.
                Gizmos.DrawCube(new Vector3(arr[i].x / 4 + 0.125f, arr[i].y / 4 + 0.125f, -1), Vector3.one / 4f);
            }
        }
        // The same drawing is repeated for the right-edge line.
        arr = unimpedPathB;
        obs = unimpedPathB_obs;
        if (arr != null)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                Color color;
                if (obs[i])
                {
                    color = Color.blue;
                }
                else
                {
                    color = Color.yellow;
                }
                color.a = 0.5f;
                Gizmos.color = color;
                Gizmos.DrawCube(new Vector3(arr[i].x / 4 + 0.125f, arr[i].y / 4 + 0.125f, -1), Vector3.one / 4f);
            }
        }
    }
}
