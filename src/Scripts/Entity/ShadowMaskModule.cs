/*
 * Builds a visibility mask on a tile map around the player. computeGridAndLine turns a 20×20 tile
 * window centred on the player's rounded tile into wall flags, then wall corners, then
 * axis-aligned wall-face segments. computeShadowShape adds a forward view cone and a short rear
 * arc to those segments, raycasts from the player to every segment end and crossing point, and
 * sorts the unblocked hits by angle into a polygon. refreshGridLightness copies the window's light
 * values onto a whole-map array, fading them with distance and raising them near an eye position,
 * and updateNearEntVisible reads that array to flag other entities as in shadow. The steps share
 * fields, so playerX/playerY and lineList must be current before computeShadowShape, and selfPos
 * must be set by it before refreshGridLightness.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;

public class ShadowMaskModule : NetModuleBase
{
    const int   BITMAP_TILE_SIZE = 10;
    /// <summary>
    /// Used in two ways: as a rotation of 0.01 degrees passed to Quaternion.Euler, and as a 0.01
    /// per-axis distance tolerance when checking whether a ray was blocked.
    /// </summary>
    const float OFFSET_ANGLE = 0.01f;
    const int   VISION_SIZE = 20;
    /// <summary>
    /// Evaluates to 9, so the player's tile sits at local index 9 and the window covers playerX-9
    /// to playerX+10.
    /// </summary>
    const int   VISION_SIZE_HALF = VISION_SIZE / 2 - 1;
    /// <summary>
    /// Distance within which a ray cast just past a segment end counts as hitting that same end, so
    /// no extra polygon vertex is added.
    /// </summary>
    const float MERGE_DISTANCE = 0.1f;
    const float MERGE_DISTANCE_SQR = MERGE_DISTANCE * MERGE_DISTANCE;

    /// <summary>
    /// Is either a segment from v1 to v2 or, when isPoint is set, a lone point in v1. Points are
    /// only raycast to and never block rays.
    /// </summary>
    class Line
    {
        public Vector2 v1;
        public Vector2 v2;
        public bool isPoint;
        public Line() { }
        public Line(float x1, float y1, float x2, float y2)
        {
            v1 = new Vector2(x1, y1);
            v2 = new Vector2(x2, y2);
        }
    }

    /// <summary>
    /// Indexed [x, y] in window coordinates. True for a wall tile and also for any tile outside the
    /// map, so the map edge blocks sight.
    /// </summary>
    bool[,] brickArr;
    /// <summary>
    /// Indexed [x, y] over the 21×21 tile corners, where corner (j, i) is the lower-left corner of
    /// tile (j, i). 0 means no corner, 1 means an outer or inner wall corner, 2 means two walls
    /// touching only diagonally.
    /// </summary>
    byte[,] pointArr;
    float[,] lightValueArr;
    /// <summary>
    /// Whole-map light per tile [x, y] in world tiles. isVisible reads it against a 0.2 threshold.
    /// </summary>
    float[,] lightValueArrAll;
    /// <summary>
    /// Offsets of the four tiles sharing a corner. Entries 0 and 3 are diagonally opposite, which
    /// the diagonal-corner test depends on.
    /// </summary>
    int[,]  near_4 = new int[,] { { -1, -1 }, { 0, -1 }, { -1, 0 }, { 0, 0 } };
    /// <summary>
    /// Plain 4-neighbour offsets used to spread light onto wall tiles.
    /// </summary>
    int[,]  near_4_2 = new int[,] { { -1, 0 }, { 1, 0 }, { 0, -1 }, { 0, 1 } };
    List<Line> lineList = new List<Line>();
    /// <summary>
    /// Working copy of lineList plus the arc and cone edges and their crossing points. It is
    /// rebuilt on every computeShadowShape call.
    /// </summary>
    List<Line> _lineList = new List<Line>();
    /// <summary>
    /// Polygon vertices in window coordinates, sorted by angle around selfPos.
    /// </summary>
    List<Vector2> raycastPointList = new List<Vector2>();
    int playerX = 0;
    int playerY = 0;
    Vector2 prePos;
    /// <summary>
    /// Player position in window corner coordinates. A tile at local index j has its centre at j +
    /// 0.5.
    /// </summary>
    Vector2 selfPos;
    float vision = 0;
    public  Vector2 lookDir = Vector2.zero;

    /// <summary>
    /// Length of the rays cast just past segment ends. The cone edges use 90% of it, which is 18.
    /// </summary>
    float outterRadius = 20;
    float innerRadius = 6;
    float visionMax = 10;
    float visionMin = 3;
    /// <summary>
    /// Half-angle of the forward cone in degrees.
    /// </summary>
    float visionAngle = 40;
    /// <summary>
    /// World position of the extra light source that refreshGridLightness brightens around.
    /// </summary>
    public Vector2 tempEyePos = Map.CENTER;
    public float eyeDisLen = 8;

    /// <summary>
    /// Gates all gizmo drawing in onDrawGizmos.
    /// </summary>
    public static bool DEBUG = true;

    protected override void start()
    {
        base.start();
        brickArr = new bool[VISION_SIZE, VISION_SIZE];
        // One larger per axis because 20 tiles have 21 corner lines.
        pointArr = new byte[VISION_SIZE + 1, VISION_SIZE + 1];
        lightValueArr = new float[VISION_SIZE, VISION_SIZE];

        vision = visionMax;
    }

    protected override void update()
    {
        base.update();
    }

    void updateVisionLen()
    {
        // Mathf.Lerp clamps currVision to 0..1. For example, currVision 0.5 gives 3 + 0.5 × 7 =
        // 6.5 tiles of sight.
        vision = Mathf.Lerp(visionMin, visionMax,myGame.player.currVision);
    }

    void refreshGridLightness()
    {
        int tileLeft = playerX - VISION_SIZE_HALF;
        int tileBottom = playerY - VISION_SIZE_HALF;

        // A dead player sees the whole map at full light.
        if (myGame.player.isDead)
        {
            for (int y = 0; y < Map.HEIGHT; y++)
            {
                for (int x = 0; x < Map.WIDTH; x++)
                {
                    lightValueArrAll[x, y] = 1;
                }
            }
        }
        else
        {
            for (int y = 0; y < Map.HEIGHT; y++)
            {
                for (int x = 0; x < Map.WIDTH; x++)
                {
                    // Converts the map tile to window coordinates. Tiles outside the window keep
                    // light 0 unless the eye lights them.
                    int px = x - tileLeft;
                    int py = y - tileBottom;
                    float light = 0;
                    if (px >= 0 && py >= 0 && px < VISION_SIZE && py < VISION_SIZE)
                    {
                        light = lightValueArr[px, py];
                        // Vector from the player to this tile's centre, both in window
                        // coordinates.
                        Vector2 vec = new Vector2(px - selfPos.x + 0.5f, py - selfPos.y + 0.5f);
                        float val = 1 - vec.magnitude / vision;
                        float threshold = 0.2f;
                        // Algebraically this equals val / 0.2, so light is full out to 80% of
                        // vision and fades to 0 at vision. For vision 10 and distance 9, val is
                        // 0.1, which becomes 0.5.
                        val = 1 - (threshold - val) / threshold;
                        // Takes the minimum, so the distance fade can only darken the stored
                        // window light. The clamp below stops it going negative, but nothing caps
                        // it at 1.
                        light = Mathf.Min(light, val);

                        if (light < 0) light = 0;
                    }
                    // 眼睛
                    Vector2 vec2 = tempEyePos - new Vector2(x, y);
                    // Only tiles within eyeDisLen of the eye are considered; the others keep their
                    // window light.
                    if (vec2.sqrMagnitude < eyeDisLen * eyeDisLen)
                    {
                        float val2 = 1 - vec2.magnitude/eyeDisLen*2;
                        float threshold2 = 0.4f;
                        // This works out to 2.5 × (1 - d/4). Light is full up to distance 2.4 and
                        // reaches 0 at distance 4, and the farther tiles inside eyeDisLen add
                        // nothing after the clamp.
                        val2 = 1 - (threshold2 - val2) / threshold2;
                        light = Mathf.Max(light, val2);
                        if (light > 1) light = 1;
                        if (light < 0) light = 0;
                    }
                    lightValueArrAll[x, y] = light;
                    light = 0.4f + light * 0.6f;
                }
            }
        }
    }

    void updateNearEntVisible()
    {
        foreach (Entity ent in myGame.world.allEntList)
        {
            if (ent == myGame.player) continue;
            // Every entity except the player is re-flagged from the current whole-map light.
            ent.isInShadow = !isVisible(ent);
        }
    }

    bool isVisible(Entity ent)
    {
        // Rounds to the same tile convention used for the player. Positions off the map are never
        // visible.
        int x = Mathf.RoundToInt(ent.pos.x);
        int y = Mathf.RoundToInt(ent.pos.y);
        if (x >= 0 && y >= 0 && x < Map.WIDTH && y < Map.HEIGHT)
        {
            return lightValueArrAll[x, y] > 0.2f;
        }
        return false;
    }

    void updatePlayerPos()
    {
        int x = Mathf.RoundToInt(myGame.player.pos.x);
        int y = Mathf.RoundToInt(myGame.player.pos.y);
        // Wall geometry is rebuilt only when the player's rounded tile changes, not on every move
        // inside a tile.
        if (x != playerX || y != playerY)
        {
            playerX = x;
            playerY = y;

            computeGridAndLine();
        }
    }

    public void computeGridAndLine()
    {
        int tileLeft = playerX - VISION_SIZE_HALF;
        int tileBottom = playerY - VISION_SIZE_HALF;

        for (int i = 0; i < VISION_SIZE; i++)
        {
            for (int j = 0; j < VISION_SIZE; j++)
            {
                int x = tileLeft + j;
                int y = tileBottom + i;
                // Off-map tiles count as walls, so the window border behaves like a wall face.
                if (x < 0 || y < 0 || x >= Map.WIDTH || y >= Map.HEIGHT)
                {
                    brickArr[j, i] = true;
                    continue;
                }
                brickArr[j, i] = Map.isWall(myGame.mapModule.getTile(x, y));
            }
        }

        for (int i = 0; i < VISION_SIZE + 1; i++)
        {
            for (int j = 0; j < VISION_SIZE + 1; j++)
            {
                // b holds the wall flags of the four tiles around corner (j, i), in near_4 order.
                // Corners on the window border treat their outside tiles as walls.
                bool[] b = new bool[4];
                int wallBlockCount = 0;
                for (int k = 0; k < 4; k++)
                {
                    int px = j + near_4[k, 0];
                    int py = i + near_4[k, 1];
                    if (px < 0 || py < 0 || px == VISION_SIZE || py == VISION_SIZE)
                    {
                        b[k] = true;
                    }
                    else
                    {
                        b[k] = brickArr[px, py];
                    }
                    // Despite its name, wallBlockCount counts the open tiles around the corner.
                    if (!b[k]) wallBlockCount++;
                }
                // One open tile is an inner corner and three open tiles are an outer corner. Two
                // open tiles are a straight wall edge unless b[0] equals b[3], which means the
                // walls touch only diagonally.
                if (wallBlockCount == 1 || wallBlockCount == 3)
                {
                    pointArr[j, i] = 1;
                }
                else if (wallBlockCount == 2 && b[0] == b[3])
                {
                    pointArr[j, i] = 2;
                }
                else {
                    pointArr[j, i] = 0;
                }
            }
        }

        int x0 = 0;
        int y0 = 0;
        // flag is not reset between rows or between the two passes. It toggles on every type-1
        // corner, pairing each one with the next type-1 corner in scan order as segment start and
        // end.
        bool flag = false;

        lineList.Clear();

        bool isAdd;
        // horizon
        for (int i = 0; i < VISION_SIZE + 1; i++)
        {
            for (int j = 0; j < VISION_SIZE + 1; j++)
            {
                isAdd = false;

                // A segment runs from the stored start (x0, y0) to the current corner along one
                // corner row.
                if (pointArr[j, i] == 1)
                {
                    if (!flag)
                    {
                        x0 = j;
                        y0 = i;
                        flag = true;
                    }
                    else
                    {
                        // Rows at or below the player's row test the tile above the edge and rows
                        // above it test the tile below. The segment is kept only if that tile is
                        // open, so only wall faces turned toward the player become occluders.
                        if (i <= VISION_SIZE_HALF)
                        {
                            if (!brickArr[x0, y0]) isAdd = true;
                        }
                        else
                        {
                            if (!brickArr[x0, y0 - 1]) isAdd = true;
                        }
                        if (isAdd)
                        {
                            lineList.Add(new Line(x0, y0, j, i));
                        }
                        flag = false;
                    }
                }
                else if (pointArr[j, i] == 2)
                {
                    // A diagonal corner ends the running segment at this point and starts a new
                    // one here without changing flag, so the two walls meeting there get separate
                    // segments.
                    if (i <= VISION_SIZE_HALF)
                    {
                        if (!brickArr[x0, y0]) isAdd = true;
                    }
                    else
                    {
                        if (!brickArr[x0, y0 - 1]) isAdd = true;
                    }
                    if (isAdd)
                    {
                        lineList.Add(new Line(x0, y0, j, i));
                    }
                    x0 = j;
                    y0 = i;
                }
            }
        }

        // vertical
        for (int i = 0; i < VISION_SIZE + 1; i++)
        {
            for (int j = 0; j < VISION_SIZE + 1; j++)
            {
                isAdd = false;

                // Same pairing as the horizontal pass, but the index order is swapped so segments
                // run up a corner column i.
                if (pointArr[i, j] == 1)
                {
                    if (!flag)
                    {
                        x0 = i;
                        y0 = j;
                        flag = true;
                    }
                    else
                    {
                        if (i <= VISION_SIZE_HALF)
                        {
                            if (!brickArr[x0, y0]) isAdd = true;
                        }
                        else
                        {
                            // Columns right of the player's column test the tile left of the edge,
                            // so again only player-facing faces are kept.
                            if (!brickArr[x0 - 1, y0]) isAdd = true;
                        }
                        if (isAdd)
                        {
                            lineList.Add(new Line(x0, y0, i, j));
                        }
                        flag = false;
                    }
                }
                else if (pointArr[i, j] == 2)
                {
                    if (i <= VISION_SIZE_HALF)
                    {
                        if (!brickArr[x0, y0]) isAdd = true;
                    }
                    else
                    {
                        if (!brickArr[x0 - 1, y0]) isAdd = true;
                    }
                    if (isAdd)
                    {
                        lineList.Add(new Line(x0, y0, i, j));
                    }
                    x0 = i;
                    y0 = j;
                }
            }
        }
    }

    void computeShadowShape()
    {
        int tileLeft = playerX - VISION_SIZE_HALF;
        int tileBottom = playerY - VISION_SIZE_HALF;

        // Converts the player's world position to window corner coordinates, matching the
        // tile-centre convention used above.
        selfPos = new Vector2(myGame.player.pos.x - tileLeft + 0.5f, myGame.player.pos.y - tileBottom + 0.5f);

        _lineList.Clear();
        _lineList.AddRange(lineList);
        lookDir = myGame.player.forward;
        // With no facing direction, only wall segments are used and no cone or rear arc is added.
        if (lookDir != Vector2.zero)
        {
            int num = 7;
            Vector2[] innerPoints = new Vector2[num];
            for (int i = 0; i < num; i++)
            {
                // Quaternion.Euler with a z angle rotates counter-clockwise. For num = 7 the
                // points lie at 100°, 126.7° and so on up to 260° from lookDir, which is a 160°
                // arc centred directly behind the player at radius innerRadius.
                innerPoints[i] = Quaternion.Euler(0, 0, 100 + 160f / (num - 1) * i) * lookDir;
                innerPoints[i] = innerPoints[i].normalized * innerRadius + selfPos;
            }
            for (int m = 0; m < num - 1; m++)
            {
                Line l = new Line(innerPoints[m].x, innerPoints[m].y, innerPoints[m + 1].x, innerPoints[m + 1].y);
                _lineList.Add(l);
                foreach (Line li in lineList)
                {
                    // Each place where an arc piece crosses a wall becomes a point entry, so the
                    // raycast later includes where the arc meets the walls.
                    if (checkTwoLineCrose(l.v1, l.v2, li.v1, li.v2))
                    {
                        Vector2 p = lineIntersect(l.v1, l.v2, li.v1, li.v2);
                        Line line = new Line();
                        line.v1 = p;
                        line.isPoint = true;
                        _lineList.Add(line);
                    }
                }
            }

            // The cone edges sit at ±40° from lookDir and end 18 units out. The rays below join
            // each end of the rear arc to the matching cone edge, which closes the outline.
            Vector2 v1 = Quaternion.Euler(0, 0, visionAngle) * lookDir;
            Vector2 v2 = Quaternion.Euler(0, 0, -visionAngle) * lookDir;
            v1 = v1.normalized * outterRadius * 0.9f + selfPos;
            v2 = v2.normalized * outterRadius * 0.9f + selfPos;
            foreach (Line l in lineList)
            {
                if (checkTwoLineCrose(innerPoints[0], v1, l.v1, l.v2))
                {
                    Vector2 p = lineIntersect(innerPoints[0], v1, l.v1, l.v2);
                    Line line = new Line();
                    line.v1 = p;
                    line.isPoint = true;
                    _lineList.Add(line);
                }
                if (checkTwoLineCrose(innerPoints[num - 1], v2, l.v1, l.v2))
                {
                    Vector2 p = lineIntersect(innerPoints[num - 1], v2, l.v1, l.v2);
                    Line line = new Line();
                    line.v1 = p;
                    line.isPoint = true;
                    _lineList.Add(line);
                }
            }
            // These connector segments are added after the wall crossing test, so they are only
            // tested against the original walls.
            _lineList.Add(new Line(v1.x, v1.y, innerPoints[0].x, innerPoints[0].y));
            _lineList.Add(new Line(v2.x, v2.y, innerPoints[num - 1].x, innerPoints[num - 1].y));
        }


        raycastPointList.Clear();

        foreach (Line l in _lineList)
        {
            // A point entry is raycast against every real segment.
            if (l.isPoint)
            {
                Vector2 v = l.v1;
                foreach (Line li in _lineList)
                {
                    if (li.isPoint) continue;
                    raycastToLine(selfPos, ref v, li.v1, li.v2);
                }
                // The point is kept only if no segment shortened the ray by 0.01 or more on either
                // axis.
                if (Mathf.Abs(v.x - l.v1.x) < OFFSET_ANGLE && Mathf.Abs(v.y - l.v1.y) < OFFSET_ANGLE)
                {
                    raycastPointList.Add(v);
                }
            }
            else
            {
                Vector2 v1 = l.v1;
                Vector2 v2 = l.v2;
                foreach (Line li in _lineList)
                {
                    if (l == li) continue;
                    if (li.isPoint) continue;

                    // Each endpoint's ray from selfPos is clipped by every other real segment.
                    // Touching exactly at the endpoint does not shorten it, because raycastToLine
                    // only accepts strictly nearer hits.
                    raycastToLine(selfPos, ref v1, li.v1, li.v2);
                    raycastToLine(selfPos, ref v2, li.v1, li.v2);
                }
                // An endpoint that stayed unchanged is directly visible and becomes a polygon
                // vertex.
                bool isV1 = (v1 == l.v1);
                bool isV2 = (v2 == l.v2);
                float ang = 0;
                // Atan2(x, y) measures clockwise from +y, as getAngle does.
                float ang1 = Mathf.Atan2(l.v1.x - selfPos.x, l.v1.y - selfPos.y);
                float ang2 = Mathf.Atan2(l.v2.x - selfPos.x, l.v2.y - selfPos.y);
                // The sign is chosen so that the rotation below pushes each endpoint's ray away
                // from the segment's other end. For example, if ang1 > ang2, v1 is clockwise of
                // v2, and a -0.01° counter-clockwise turn moves it further clockwise.
                if (ang1 > ang2)
                {
                    ang = -OFFSET_ANGLE;
                }
                else
                {
                    ang = OFFSET_ANGLE;
                }
                // When the two angles lie on either side of ±π, the short way between them wraps
                // around, so the direction flips. For example, 3.0 and -3.0 differ by 6, which is
                // more than π.
                if (Mathf.Abs(ang1 - ang2) > Mathf.PI)
                {
                    ang = -ang;
                }
                Vector2 v1Temp = Vector2.zero;
                Vector2 v2Temp = Vector2.zero;
                if (isV1)
                {
                    // Casts a ray 0.01° past the visible end out to outterRadius. It is clipped by
                    // every segment, including this one, to find what lies behind the corner.
                    v1Temp = Quaternion.Euler(0, 0, ang) * (v1 - selfPos);
                    v1Temp = v1Temp.normalized * outterRadius + selfPos;
                    foreach (Line li in _lineList)
                    {
                        if (li.isPoint) continue;
                        raycastToLine(selfPos, ref v1Temp, li.v1, li.v2);
                    }
                    // A hit within 0.1 of the corner means the ray ran straight into an adjoining
                    // wall, so only the corner is added. Otherwise the far hit is added as well
                    // and forms the shadow's edge.
                    if ((v1Temp - l.v1).sqrMagnitude < MERGE_DISTANCE_SQR)
                    {
                        raycastPointList.Add(l.v1);
                    }
                    else
                    {
                        raycastPointList.Add(l.v1);
                        raycastPointList.Add(v1Temp);
                    }
                }

                if (isV2)
                {
                    // The opposite end is rotated the other way so that its ray also clears this
                    // segment.
                    v2Temp = Quaternion.Euler(0, 0, -ang) * (v2 - selfPos);
                    v2Temp = v2Temp.normalized * outterRadius + selfPos;
                    foreach (Line li in _lineList)
                    {
                        if (li.isPoint) continue;
                        raycastToLine(selfPos, ref v2Temp, li.v1, li.v2);
                    }
                    if ((v2Temp - l.v2).sqrMagnitude < MERGE_DISTANCE_SQR)
                    {
                        raycastPointList.Add(l.v2);
                    }
                    else
                    {
                        raycastPointList.Add(l.v2);
                        raycastPointList.Add(v2Temp);
                    }
                }
            }
        }

        // Sorting by getAngle orders the vertices clockwise around the player, from -π to π, so
        // consecutive entries form the polygon outline.
        raycastPointList.Sort(delegate(Vector2 a, Vector2 b)
        {
            return getAngle(a - selfPos).CompareTo(getAngle(b - selfPos));
        });

        // Each wall tile takes the brightest of its open 4-neighbours so that lit wall faces show.
        // Wall neighbours and neighbours outside the window are skipped, so light never spreads
        // from wall to wall.
        for (int i = 0; i < VISION_SIZE; i++)
        {
            for (int j = 0; j < VISION_SIZE; j++)
            {
                if (!brickArr[j, i])
                    continue;

                float max = 0;
                for (int m = 0; m < 4; m++)
                {
                    int px = j + near_4_2[m, 0];
                    int py = i + near_4_2[m, 1];
                    if (px < 0 || py < 0 || px >= VISION_SIZE || py >= VISION_SIZE)
                        continue;
                    if (brickArr[px, py])
                        continue;
                    if (lightValueArr[px, py] > max)
                        max = lightValueArr[px, py];
                }
                lightValueArr[j, i] = max;
            }
        }
    }

    float getAngle(Vector2 dir)
    {
        // Angle from +y, positive clockwise, in radians in the range -π to π.
        return Mathf.Atan2(dir.x, dir.y);
    }

    /// <summary>
    /// Treats selfPos→ray as a segment and pulls ray in to where o–d crosses it, but only if that
    /// point is strictly nearer. The ray can therefore only shorten, and repeated calls over a list
    /// leave the nearest hit.
    /// </summary>
    void raycastToLine(Vector2 selfPos, ref Vector2 ray, Vector2 o, Vector2 d)
    {
        Vector2 result = ray;
        if (checkTwoLineCrose(o, d, selfPos, ray))
        {
            Vector2 p = lineIntersect(o, d, selfPos, ray);
            if ((p - selfPos).sqrMagnitude < (result - selfPos).sqrMagnitude)
            {
                result = p;
            }
        }
        ray = result;
    }

    bool checkTwoLineCrose(Vector2 o1, Vector2 d1, Vector2 o2, Vector2 d2)
    {
        // Two segments intersect only if each one's endpoints straddle the other's line. Touching
        // and collinear cases count as crossing.
        return checkCrose(o1, d1, o2, d2) && checkCrose(o2, d2, o1, d1);
    }

    bool checkCrose(Vector2 o1, Vector2 d1, Vector2 o2, Vector2 d2)
    {
        Vector2 v1, v2, v;
        v1.x = o2.x - d1.x; v1.y = o2.y - d1.y;
        v2.x = d2.x - d1.x; v2.y = d2.y - d1.y;
        v.x = o1.x - d1.x; v.y = o1.y - d1.y;
        // The two cross products give the side of the line through o1 and d1 on which o2 and d2
        // lie. A product of zero or less means opposite sides or on the line.
        return crossMul(v1, v) * crossMul(v2, v) <= 0;
    }

    float crossMul(Vector2 v1, Vector2 v2)
    {
        return v1.x * v2.y - v1.y * v2.x;
    }

    Vector2 lineIntersect(Vector2 o1, Vector2 d1, Vector2 o2, Vector2 d2)
    {
        Vector2 point = Vector2.zero;
        // A vertical first segment has no slope, so x is fixed and y comes from the second line's
        // equation.
        if (o1.x == d1.x)
        {
            point.x = o1.x;
            point.y = (d2.y - o2.y) / (d2.x - o2.x) * (point.x - o2.x) + o2.y;
            return point;
        }
        if (o2.x == d2.x)
        {
            point.x = o2.x;
            point.y = (d1.y - o1.y) / (d1.x - o1.x) * (point.x - o1.x) + o1.y;
            return point;
        }

        Vector2 _k1 = o1 - d1;
        float k1 = _k1.y / _k1.x;
        Vector2 _k2 = o2 - d2;
        float k2 = _k2.y / _k2.x;
        // Solves k1(x - o1.x) + o1.y = k2(x - o2.x) + o2.y for x, then takes y from the first
        // line.
        point.x = (k1 * o1.x - k2 * o2.x + o2.y - o1.y) / (k1 - k2);
        point.y = k1 * (point.x - o1.x) + o1.y;
        return point;
    }

    protected override void onDrawGizmos()
    {
        if (!DEBUG)
            return;
        base.onDrawGizmos();

        int tileLeft = playerX - VISION_SIZE_HALF;
        int tileBottom = playerY - VISION_SIZE_HALF;

        // Converts window corner coordinates back to world space: tile centres are integers in the
        // world but sit at j + 0.5 in the window.
        Vector2 offSet = new Vector2(tileLeft - 0.5f, tileBottom - 0.5f);
        foreach (Line l in _lineList)
        {
            if (l.isPoint)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireCube(l.v1 + offSet, new Vector3(0.2f, 0.2f, 0.2f));
            }
            else
            {
                Gizmos.color = Color.white;
                Vector2 v1 = l.v1 + offSet;
                Vector2 v2 = l.v2 + offSet;
                Gizmos.DrawLine(v1, v2);
            }
        }
        Gizmos.color = Color.gray;
        foreach (Vector2 v in raycastPointList)
        {
            Vector2 v1 = selfPos + offSet;
            Vector2 v2 = v + offSet;

            Gizmos.DrawLine(v1, v2);
        }
        Gizmos.color = Color.cyan;
        if (raycastPointList.Count > 0)
        {
            // Starting from the last vertex makes the first drawn edge join it to the first
            // vertex, which closes the polygon.
            Vector2 vTemp = raycastPointList[raycastPointList.Count - 1];
            Vector2 vv;
            foreach (Vector2 v in raycastPointList)
            {
                vv = v;
                Vector2 ve1 = vTemp + offSet;
                Vector2 ve2 = vv + offSet;
                Gizmos.DrawLine(ve1, ve2);
                vTemp = vv;
            }
        }
        foreach (Vector2 v in raycastPointList)
        {
            Gizmos.DrawWireCube(v + offSet, new Vector3(0.2f, 0.2f, 0.2f));
        }
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        // No module state is written beyond what the base class writes, and its dirty result is
        // passed through.
        bool dirty = base.OnSerialize(writer, forceAll);
        return dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
}
