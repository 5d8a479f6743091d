/*
 * Keeps a 76×76 grid of tile indices, obstacle counts and move costs in step with the entities
 * placed on it. On the server, addBuilding samples an entity's 2D colliders into a list of cell
 * offsets and adds one to each of those cells in one of two obstacle layers. update takes those
 * counts back off once the stored entity compares equal to null, and
 * beginMoveBuilding/endMoveBuilding shift a footprint in two steps, so both old and new cells
 * count while a move is open. Any change to the counts sets a dirty flag, which update turns into
 * one pathFinding.refreshObstacleArr call per frame. Tile data arrives through set, which writes
 * mapIndexArr, spawns listed entities on the server and repaints the wall, ground and floor meshes
 * that were handed that same array in start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UnityEngine.Networking;

public class MapModule : NetModuleBase
{
    /// <summary>
    /// Number of random samples safePos tries before it gives up and returns Vector2.zero.
    /// </summary>
    private const int SAFEPOS_SEARCH_COUNT = 60;

    /// <summary>
    /// Per-entity record of the cells it added to obstacleArr, kept so those exact cells can be
    /// taken off again on removal or move.
    /// </summary>
    private class GridEntInfo
    {
        public Entity ent;
        /// <summary>
        /// N×2 table of cell offsets relative to (x, y). It stays null when the entity's layer was
        /// not sampled in addBuilding.
        /// </summary>
        public int[,] obsArr;
        public int x;
        public int y;
        /// <summary>
        /// Pending move offset set by beginMoveBuilding. While it is nonzero, the footprint is
        /// counted both at (x, y) and at (x+moveX, y+moveY).
        /// </summary>
        public int moveX;
        public int moveY;
        /// <summary>
        /// Copied from addBuilding's doRefreshObs argument. It decides whether removing this
        /// footprint in update asks for a path refresh.
        /// </summary>
        public bool doRefresh;
        /// <summary>
        /// Third index into obstacleArr: 0 for ordinary obstacles, 1 when the Building's obsType is
        /// mess.
        /// </summary>
        public int obsIndex;
        public ObsType obsType = ObsType.obstacle;
    }

    private List<GridEntInfo> entList = new List<GridEntInfo>();

    /// <summary>
    /// Tile index per cell. start gives this same array reference to both WallTiles and every
    /// FloorPlane, so writes in _set are seen by their refresh calls.
    /// </summary>
    public ushort[,] mapIndexArr;
    /// <summary>
    /// Each value is a count of how many footprints cover the cell. hasBuilding and isMess treat
    /// any value above zero as occupied, so adds and removals must stay paired.
    /// </summary>
    public int[,,] obstacleArr;                     //障碍物 第三维表示类型: 0-障碍物  1-垃圾
    public int[,] messArr;                            //垃圾对象
    /// <summary>
    /// Extra movement cost per cell, accumulated by setMoveCost. Additions are never clipped, so a
    /// negative moveCost with the same range undoes an earlier call.
    /// </summary>
    public int[,] moveCostArr;

    /// <summary>
    /// Set by setSafePosRange one cell larger on every side. safePos samples it when no rect is
    /// given and the center is Map.CENTER.
    /// </summary>
    public Rect safePosRange = new Rect();         //安全区域

    private WallTile wallTile;
    private WallTile groundTile;
    public LavaPlane lavaTop;
    private FloorPlane[] floorPlaneArr;

    public Action<Rect> onRefresh;

    /// <summary>
    /// Bitmask of the "Wall" layer, set in start. addBuilding samples colliders only for entities
    /// on this layer or on layer 0.
    /// </summary>
    private static int obsLayer;

    /// <summary>
    /// Dirty flag. Obstacle changes only set it, and the end of update consumes it, so many changes
    /// in one frame cost a single path refresh.
    /// </summary>
    private bool doRefreshObs = false;

    protected override void start()
    {
        // The arrays are allocated before wallTile.start and groundTile.start so that those calls
        // receive the live mapIndexArr rather than null.
        base.start();
        mapIndexArr = new ushort[76, 76];
        obstacleArr = new int[76, 76, 2];
        moveCostArr = new int[76, 76];

        lavaTop = MyUtility.findComponent<LavaPlane>("LavaTop");

        wallTile = MyUtility.findComponent<WallTile>("Wall");
        wallTile.start(mapIndexArr);
        groundTile = MyUtility.findComponent<WallTile>("Ground");
        groundTile.start(mapIndexArr);

        myGame.mapLevel.setup(this);

        obsLayer = LayerMask.GetMask("Wall");

        GameObject floorObj = GameObject.Find("FloorLayer");
        // The true argument includes inactive children, so disabled floor planes also share
        // mapIndexArr and are refreshed later.
        floorPlaneArr = floorObj.GetComponentsInChildren<FloorPlane>(true);
        foreach (FloorPlane plane in floorPlaneArr)
        {
            plane.mapIndexArr = mapIndexArr;
        }
    }

    protected override void onGameStart()
    {
        base.onGameStart();
        TransferTeleport.clear();
    }

    protected override void onGameEnd()
    {
        base.onGameEnd();
        if (wallTile)
        {
            wallTile.clear();
        }
        if (groundTile)
        {
            groundTile.clear();
        }
        // Runs the clearing locally with broadcast false, so no RPC is sent from here.
        destroyAllBuilding(false);
        TransferTeleport.clear();
    }

    protected override void update()
    {
        base.update();

        // Iterates backwards so that RemoveAt(i) does not shift an unvisited entry into slot i.
        for (int i = entList.Count - 1; i >= 0; i--)
        {
            GridEntInfo ginfo = entList[i];
            // Entity is a Unity component here, so this test also catches entities that were
            // destroyed elsewhere; their footprint is then taken off the grid.
            if (ginfo.ent == null)
            {
                // Entries whose colliders were never sampled have no cells to undo and are left in
                // the list.
                if (ginfo.obsArr == null)
                {
                    continue;
                }
                int len = ginfo.obsArr.GetLength(0);
                for (int j = 0; j < len; j++)
                {
                    int x = ginfo.x + ginfo.obsArr[j, 0];
                    int y = ginfo.y + ginfo.obsArr[j, 1];
                    obstacleArr[x, y, ginfo.obsIndex] -= 1;
                    // During an open move, beginMoveBuilding also counted the destination cells,
                    // so both copies are taken off. Example: origin (10,5), offset (1,0), move
                    // (2,0) → (11,5) and (13,5) each lose one.
                    if (ginfo.moveX != 0 || ginfo.moveY != 0)
                    {
                        x = ginfo.x + ginfo.obsArr[j, 0] + ginfo.moveX;
                        y = ginfo.y + ginfo.obsArr[j, 1] + ginfo.moveY;
                        obstacleArr[x, y, ginfo.obsIndex] -= 1;
                    }
                    // The flag is raised inside the cell loop, so an entry with an empty footprint
                    // never asks for a path refresh.
                    if (ginfo.doRefresh)
                    {
                        doRefreshObs = true;
                    }
                }
                entList.RemoveAt(i);
                continue;
            }
        }

        if (doRefreshObs)
        {
            myGame.pathFinding.refreshObstacleArr();
            doRefreshObs = false;
        }
    }

    public void destroyAllBuilding(bool broadcast = true)
    {
        // With broadcast the work runs only when the ClientRpc arrives, not directly on the
        // caller; false clears this peer alone.
        if (broadcast)
        {
            Rpc_destroyAllBuilding();
            return;
        }
        _destroyAllBuilding();
    }

	[ClientRpc]
    private void Rpc_destroyAllBuilding()
    {
        _destroyAllBuilding();
    }

    private void _destroyAllBuilding()
    {
        // Each live entity is destroyed, and then the list is cleared so update cannot subtract
        // its cells a second time. The counts are zeroed outright instead of being decremented.
        for (int i = entList.Count - 1; i >= 0; i--)
        {
            GridEntInfo ginfo = entList[i];
            if (ginfo.ent != null)
            {
                ginfo.ent.destroy(false);
                ginfo.ent = null;
            }
        }
        entList.Clear();
        if (obstacleArr != null)
        {
            for (int j = 0; j < 76; j++)
            {
                for (int k = 0; k < 76; k++)
                {
                    obstacleArr[k, j, 0] = 0;
                    obstacleArr[k, j, 1] = 0;
                }
            }
        }
        doRefreshObs = true;
    }

    public void destroyRectBuilding(int x, int y, int w, int h, bool broadcast = true)
    {
        if (broadcast)
        {
            Rpc_destroyRectBuilding(x, y, w, h);
            return;
        }

        _destroyRectBuilding(x, y, w, h);
    }

    [ClientRpc]
    private void Rpc_destroyRectBuilding(int xp, int yp, int w, int h)
    {
        _destroyRectBuilding(xp, yp, w, h);
    }

    /// <summary>
    /// Destroys the entities whose position lies in [xp, xp+w) × [yp, yp+h) and zeroes both layers
    /// over that rectangle. Example: xp=10, w=3 includes pos.x 12.9 but not 13.0.
    /// </summary>
    private void _destroyRectBuilding(int xp, int yp, int w, int h)
    {
        for (int i = entList.Count - 1; i >= 0; i--)
        {
            GridEntInfo ginfo = entList[i];
            if (ginfo.ent != null)
            {
                if (ginfo.ent.pos.x >= xp && ginfo.ent.pos.x < xp + w && ginfo.ent.pos.y >= yp && ginfo.ent.pos.y < yp + h)
                {
                    ginfo.ent.destroy(false);
                    ginfo.ent = null;
                    // Dropped from the list at once, so update will not decrement its cells again
                    // after the rectangle has been zeroed.
                    entList.Remove(entList[i]);
                }
            }
        }

        // The loops stop at 76, so a rectangle that runs past the right or top edge is clipped
        // there.
        for (int j = yp; j < yp + h && j < 76; j++)
        {
            for (int k = xp; k < xp + w && k < 76; k++)
            {
                obstacleArr[k, j, 0] = 0;
                obstacleArr[k, j, 1] = 0;
            }
        }
        doRefreshObs = true;
    }

    /// <summary>
    /// Server only. It registers the entity's footprint and raises the path-refresh flag when
    /// doRefreshObs is true and at least one cell was marked.
    /// </summary>
    public void addBuilding(Entity ent, int x = -1, int y = -1, bool doRefreshObs = true)
    {
        if (isNotServer)
        {
            return;
        }

        bool haveObs = false;
        GridEntInfo ginfo = new GridEntInfo();
        ginfo.ent = ent;
        // Only a Building carries an obsType. Any other entity stays on obstacle layer 0.
        if (ent is Building)
        {
            ginfo.obsType = (ent as Building).obsType;
            if (ginfo.obsType == ObsType.mess)
            {
                ginfo.obsIndex = 1;
            }
        }
        // A negative coordinate means the entity's rounded position is used instead. Example: pos
        // (12.4, 7.6) → (12, 8).
        if (x < 0)
        {
            x = Mathf.RoundToInt(ent.pos.x);
        }
        if (y < 0)
        {
            y = Mathf.RoundToInt(ent.pos.y);
        }
        ginfo.x = x;
        ginfo.y = y;

        int layer = ent.gameObject.layer;
        // Only layer 0 and layers in obsLayer are sampled. Any other layer is logged, and the
        // entry keeps a null obsArr.
        if(layer == 0 || ((1 << ent.gameObject.layer) & obsLayer) > 0)
        {
            Collider2D[] arr2d = ent.GetComponentsInChildren<Collider2D>();
            // The bounds start inverted so the first collider sets them. With no colliders the
            // scan loops never run and obsArr ends up empty.
            int xMin = 76;
            int yMin = 76;
            int xMax = 0;
            int yMax = 0;
            foreach (Collider2D collider in arr2d)
            {
                Bounds rBounds = collider.bounds;
                // Narrows the range to integer cell centres strictly inside the bounds. Example:
                // min 9.5, max 12.5 → cells 10..12. Edges lying exactly on integers, such as
                // 10.0..11.0, give xMin 11 > xMax 10, so no cells.
                xMin = Mathf.Min(Mathf.FloorToInt(rBounds.min.x) + 1, xMin);
                yMin = Mathf.Min(Mathf.FloorToInt(rBounds.min.y) + 1, yMin);
                xMax = Mathf.Max(Mathf.CeilToInt(rBounds.max.x) - 1, xMax);
                yMax = Mathf.Max(Mathf.CeilToInt(rBounds.max.y) - 1, yMax);
            }

            List<Vector2> tempArr = new List<Vector2>();
            for (int y1 = yMin; y1 <= yMax; y1++)
            {
                for (int x1 = xMin; x1 <= xMax; x1++)
                {
                    // A ray from z=-1 along +z through the cell centre tests whether that centre
                    // falls inside each collider's bounding box.
                    Ray ray = new Ray(new Vector3(x1, y1, -1), new Vector3(0, 0, 1));
                    foreach (Collider2D collider in arr2d)
                    {
                        // Trigger colliders are ignored for obstacles but still count toward the
                        // mess layer.
                        if (collider.isTrigger && ginfo.obsIndex == 0)  //障碍需要排除trigger
                        {
                            continue;
                        }
                        // The break makes a cell count once even when several colliders cover it.
                        // Offsets are stored relative to (x, y) so the footprint can be re-applied
                        // after a move.
                        if (collider.bounds.IntersectRay(ray))
                        {
                            obstacleArr[x1, y1, ginfo.obsIndex] += 1;
                            haveObs = true;
                            tempArr.Add(new Vector2(x1 - x, y1 - y));
                            break;
                        }
                    }
                }
            }

            int[,] obsArr = new int[tempArr.Count, 2];
            for (int i = 0; i < tempArr.Count; i++)
            {
                obsArr[i, 0] = (int)tempArr[i].x;
                obsArr[i, 1] = (int)tempArr[i].y;
            }
            ginfo.obsArr = obsArr;
        }
        else
        {
            Debug.Log("layer!! + " + LayerMask.LayerToName(layer) + " ? " + ent);
        }
        // Stored so that the later removal in update follows the same refresh choice.
        ginfo.doRefresh = doRefreshObs;

        entList.Add(ginfo);
        if (doRefreshObs && haveObs)
        {
            this.doRefreshObs = true;
        }
    }

    /// <summary>
    /// Adds the footprint at the destination and leaves the source counted, so the entity blocks
    /// both until endMoveBuilding. It expects an entity registered by addBuilding that has a
    /// sampled footprint.
    /// </summary>
    public void beginMoveBuilding(Entity ent, int moveX, int moveY, bool doRefreshObs = true)
    {
        GridEntInfo ginfo = getEntInfo(ent);
        if (ginfo == null)
        {
            Debug.LogWarning("找不到building:" + ent);
            return;
        }
        ginfo.moveX = moveX;
        ginfo.moveY = moveY;
        int len = ginfo.obsArr.GetLength(0);
        for (int j = 0; j < len; j++)
        {
            int x = ginfo.x + ginfo.obsArr[j, 0] + moveX;
            int y = ginfo.y + ginfo.obsArr[j, 1] + moveY;
            obstacleArr[x, y, ginfo.obsIndex] += 1;
        }
        this.doRefreshObs = true;
    }

    /// <summary>
    /// Takes the source cells off and moves the origin by the pending offset. The destination
    /// counts added in beginMoveBuilding stay. Example: x=10, moveX=2 → x=12, moveX=0.
    /// </summary>
    public void endMoveBuilding(Entity ent)
    {
        GridEntInfo ginfo = getEntInfo(ent);
        if (ginfo == null)
        {
            Debug.LogWarning("找不到building:" + ent);
            return;
        }
        int len = ginfo.obsArr.GetLength(0);
        for (int j = 0; j < len; j++)
        {
            int x = ginfo.x + ginfo.obsArr[j, 0];
            int y = ginfo.y + ginfo.obsArr[j, 1];
            obstacleArr[x, y, ginfo.obsIndex] -= 1;
        }
        ginfo.x += ginfo.moveX;
        ginfo.y += ginfo.moveY;
        ginfo.moveX = 0;
        ginfo.moveY = 0;

        doRefreshObs = true;
    }

    /// <summary>
    /// Linear search by reference that returns the first match, or null when the entity was never
    /// registered or has already been removed.
    /// </summary>
    private GridEntInfo getEntInfo(Entity ent)
    {
        foreach (GridEntInfo ginfo in entList)
        {
            if (ginfo.ent == ent)
            {
                return ginfo;
            }
        }
        return null;
    }

    public void setMoveCost(int x, int y, int moveCost, int range)        //1-8-24
    {
        // range 1 touches only (x, y). Range 2 also adds to the 8 MyUtility.near_8 offsets, and
        // range 3 to the 24 near_24 offsets. Any other range, or a zero cost, does nothing.
        // Neighbours off the grid are skipped, but (x, y) itself is not checked.
        if (moveCost != 0 && range > 0)
        {
            if (range == 1)
            {
                moveCostArr[x, y] += moveCost;
            }
            else if (range == 2)
            {
                moveCostArr[x, y] += moveCost;
                for (int i = 0; i < 8; i++)
                {
                    int x1 = x + MyUtility.near_8[i, 0];
                    int y1 = y + MyUtility.near_8[i, 1];
                    if (x1 < 0 || y1 < 0 || x1 >= 76 || y1 >= 76)
                    {
                        continue;
                    }
                    moveCostArr[x1, y1] += moveCost;
                }
            }
            else if (range == 3)
            {
                moveCostArr[x, y] += moveCost;
                for (int i = 0; i < 24; i++)
                {
                    int x1 = x + MyUtility.near_24[i, 0];
                    int y1 = y + MyUtility.near_24[i, 1];
                    if (x1 < 0 || y1 < 0 || x1 >= 76 || y1 >= 76)
                    {
                        continue;
                    }
                    moveCostArr[x1, y1] += moveCost;
                }
            }
        }
    }

    /// <summary>
    /// Neither this nor isMess checks bounds, so x and y must lie in 0..75.
    /// </summary>
    public bool hasBuilding(int x, int y)
    {
        return obstacleArr[x, y, 0] > 0;
    }

    public bool isMess(int x, int y)
    {
        return obstacleArr[x, y, 1] > 0;
    }

    /// <summary>
    /// Uses each entry's stored origin and ignores any pending move offset, so destination cells of
    /// an open move do not report the entity.
    /// </summary>
    public Entity[] getBuilding(int x, int y)
    {
        List<Entity> resultList = new List<Entity>();
        foreach (GridEntInfo ginfo in entList)
        {
            if (ginfo.ent != null && ginfo.obsArr != null)
            {
                int len = ginfo.obsArr.GetLength(0);
                for (int j = 0; j < len; j++)
                {
                    int xp = ginfo.x + ginfo.obsArr[j, 0];
                    int yp = ginfo.y + ginfo.obsArr[j, 1];
                    if (xp == x && yp == y)
                    {
                        resultList.Add(ginfo.ent);
                    }
                }
            }
        }
        return resultList.ToArray();
    }


    /// <summary>
    /// Grows the rect by one cell on each side. Example: (10,10,20,20) → (9,9,22,22).
    /// </summary>
    public void setSafePosRange(Rect rect)
    {
        safePosRange = rect;
        safePosRange.x -= 1;
        safePosRange.y -= 1;
        safePosRange.width += 2;
        safePosRange.height += 2;
    }

    [ClientRpc]
    private void Rpc_set(byte startX, byte startY, byte width, ushort[] _mapIndexArr, MapEntInfo[] entInfoArr)
    {
        _set(startX, startY, width, _mapIndexArr, entInfoArr);
    }

    public void set(byte startX, byte startY, byte width, ushort[] _mapIndexArr, MapEntInfo[] entInfoArr, bool broadcast = true)
    {
        if(broadcast)
        {
            Rpc_set(startX, startY, width, _mapIndexArr, entInfoArr);
            return;
        }

        _set(startX, startY, width, _mapIndexArr, entInfoArr);
    }

    /// <summary>
    /// Copies a row-major block of width columns starting at (startX, startY). The height is the
    /// integer quotient, so a partial last row is dropped. Example: width 3 with 7 values → height
    /// 2; value 4 lands at (startX+1, startY+1).
    /// </summary>
    private void _set(byte startX, byte startY, byte width, ushort[] _mapIndexArr, MapEntInfo[] entInfoArr)
    {
        byte height = (byte)(_mapIndexArr.Length / width);

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                int x1 = startX + x;
                int y1 = startY + y;
                ushort index = _mapIndexArr[x + y * width];
                // Values of 255 and above leave the existing cell unchanged.
                if (index < 255)
                {
                    mapIndexArr[x1, y1] = index;
                }
            }
        }
        if (entInfoArr != null)
        {
            for (int i = 0; i < entInfoArr.Length; i++)
            {
                MapEntInfo info = entInfoArr[i];
                ushort entIndex = info.entIndex;
                int diffX = info.x;
                int diffY = info.y;
                EntityData minfo = data.getEntityData(entIndex);
                // Entities are created only on the server; clients receive only tiles. Creatures
                // are not registered as buildings, and each addBuilding skips its own refresh so
                // that a single flag is raised after the loop.
                if (isServer)
                {
                    // info.x and info.y are used as the position as-is, without adding startX or
                    // startY.
                    Entity obj2 = myGame.entityFactory.create(minfo.kindID, new Vector2(diffX, diffY), info.level, true);
                    if (!(obj2 is Creature))
                    {
                        addBuilding(obj2, diffX, diffY, false);
                    }
                }
            }
            doRefreshObs = true;
        }
        // Repaints the whole map, because the default Rect argument selects Map.RECT.
        refresh();
    }

    public void refresh(Rect rect = new Rect())
    {
        // A default (all-zero) Rect stands for the whole map, so an actual zero-sized rect cannot
        // be requested.
        if (rect == new Rect()){
            rect = Map.RECT;
        }
        wallTile.refresh(rect);
        groundTile.refresh(rect);
        foreach (FloorPlane floor in floorPlaneArr)
        {
            floor.refresh(rect);
        }
    }

    /// <summary>
    /// Refreshes the 3×3 block around a cell, clamped to the grid. Example: (0,5) → rect (0,4,2,3).
    /// </summary>
    public void refresh(int x, int y)
    {
        int minX = x - 1;
        int maxX = x + 1;
        int minY = y - 1;
        int maxY = y + 1;
        if (minX < 0)
        {
            minX = 0;
        }
        if (minY < 0)
        {
            minY = 0;
        }
        if (maxX >= 76)
        {
            maxX = 75;
        }
        if (maxY >= 76)
        {
            maxY = 75;
        }
        Rect rect = new Rect(minX, minY, maxX - minX + 1, maxY - minY + 1);
        refresh(rect);
    }
    public ushort getTile(Vector2 v2)
    {
        // Mathf.RoundToInt sends .5 to the even integer, so (2.5, 3.5) reads cell (2, 4).
        return getTile(Mathf.RoundToInt(v2.x), Mathf.RoundToInt(v2.y));
    }

    public ushort getTile(int x, int y)
    {
        if (x < 0 || y < 0 || x >= 76 || y >= 76)
        {
            return 1;//墙
        }
        return mapIndexArr[x, y];
    }

    public void setFloorTexture(int index)
    {
        // Server only. The index is narrowed to a byte for the RPC, which changes the texture on
        // wallTile only.
        if (isNotServer)
        {
            return;
        }

        Rpc_setFloorTexture((byte)index);
    }

    [ClientRpc]
    private void Rpc_setFloorTexture(byte index)
    {
        wallTile.setTexture(index);
    }

    /// <summary>
    /// Makes up to 60 random tries and returns the first unrounded sample whose rounded cell is not
    /// wall or lava, holds no obstacle and, when dodgeMess is set, no mess. A default center is
    /// replaced by Map.CENTER, so (0,0) cannot be asked for. A real result at (0,0) is
    /// indistinguishable from failure.
    /// </summary>
    public Vector2 safePos(Vector2 center = new Vector2(), float radius = 0, float dodgeRadius = 0, Rect rect = new Rect(), bool dodgeMess = false, bool throwError = true)
    {
        if (center == new Vector2())
        {
            center = Map.CENTER;
        }
        Vector2 pos = Vector2.zero;
        for (int i = 0; i < SAFEPOS_SEARCH_COUNT; i++)
        {
            float tryX;
            float tryY;
            if (rect != new Rect())
            {
                tryX = MyUtility.random(rect.x, rect.x + rect.width);
                tryY = MyUtility.random(rect.y, rect.y + rect.height);
            }
            else
            {
                // A center equal to Map.CENTER samples safePosRange and ignores radius.
                if (center == Map.CENTER)
                {
                    tryX = MyUtility.random(safePosRange.x, safePosRange.x + safePosRange.width);
                    tryY = MyUtility.random(safePosRange.y, safePosRange.y + safePosRange.height);
                }
                else
                {
                    // Otherwise the sample is center plus an offset from
                    // MyUtility.getRandomVector2 for the given radius.
                    Vector2 v2 = MyUtility.getRandomVector2(radius, false);
                    tryX = center.x + v2.x;
                    tryY = center.y + v2.y;
                }
                // dodgeRadius is only checked outside the rect branch. A rejected sample still
                // uses up one of the 60 tries.
                if (dodgeRadius > 0 && distance(new Vector2(tryX, tryY), Map.CENTER, DisCompare.Less, dodgeRadius))
                {
                    continue;
                }
            }
            int x = Mathf.RoundToInt(tryX);
            int y = Mathf.RoundToInt(tryY);
            ushort index = myGame.mapModule.getTile(x, y);
            if (!Map.isWall(index) && !Map.isLava(index) && !myGame.mapModule.hasBuilding(x, y))
            {
                if (!dodgeMess || !myGame.mapModule.isMess(x, y))
                {
                    pos = new Vector2(tryX, tryY);
                    break;
                }
            }
        }
        if (pos == Vector2.zero && throwError)
        {
            Debug.LogError(string.Format("找不到safePos: zone:{0} center:{1} dis:{2}", safePosRange, center, radius));
        }
        return pos;
    }

    protected override void onDrawGizmos()
    {
        base.onDrawGizmos();
        // Draws only for the main camera: the grid lines, red cubes where obstacles are counted
        // and yellow cubes where mess is counted.
        if (Camera.current != Camera.main)
        {
            return;
        }
        if (DebugModule.info.showGrid)
        {
            Gizmos.color = Color.white;
            for (int x = 0; x < 76; x++)
            {
                // Cells are centred on integer coordinates, so their boundaries sit at
                // half-integers.
                Gizmos.DrawLine(new Vector2(x - 0.5f, 0), new Vector2(x - 0.5f, 76));
                Gizmos.DrawLine(new Vector2(0, x - 0.5f), new Vector2(76, x - 0.5f));
            }
        }
        if (DebugModule.info.showGridBuilding)
        {
            for (int y = 0; y < 76; y++)
            {
                for (int x = 0; x < 76; x++)
                {
                    if (obstacleArr != null)
                    {
                        if (obstacleArr[x, y, 0] > 0)
                        {
                            Gizmos.color = new Color(1, 0, 0, 0.2f);
                            Gizmos.DrawCube(new Vector3(x, y, -5), new Vector3(1, 1, 1));
                        }
                        if (obstacleArr[x, y, 1] > 0)
                        {
                            Gizmos.color = new Color(1, 1, 0, 0.2f);
                            Gizmos.DrawCube(new Vector3(x, y, -5), new Vector3(1, 1, 1));
                        }
                    }
                }
            }
        }
    }
}
