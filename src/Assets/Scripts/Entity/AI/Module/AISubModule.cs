/*
 * Drives a creature's AI movement and decision timing. moveTo asks the shared path finder for a
 * waypoint array, and each frame updatePath steers the creature toward the current waypoint,
 * advancing when within 0.2 units and blending its facing toward the movement direction. The
 * findSafePos overloads sample random walkable tiles and fall back to a static cache of earlier
 * hits that every instance shares, while searchEntity picks the nearest matching entity. canThink
 * gates decisions on a random countdown that update decrements, and getAiSkillInfo derives
 * per-skill range data and caches it in a static dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class AISubModule : SubModule
{
    /// <summary>
    /// Owner cast to Creature in start; update and every helper dereference it, so the owner must
    /// be a Creature before the first frame.
    /// </summary>
    private Creature crt;
    
    /// <summary>
    /// Waypoints produced by moveTo; a null array or an index past the end means the creature
    /// should stand still.
    /// </summary>
    public Vector2[] path;
    /// <summary>
    /// Index of the waypoint currently being approached; it only grows, and reaching path.Length
    /// ends the walk.
    /// </summary>
    public int pathIndex;
    /// <summary>
    /// Smoothed facing vector, blended toward movingDir in updatePath and copied to crt.forward;
    /// the forward setter overwrites it directly.
    /// </summary>
    private Vector2 tempForward;
    
    /// <summary>
    /// Countdown in seconds, decremented only for locally controlled AI; canThink succeeds once it
    /// drops below zero and then refills it with a random value between thinkTimeMin and
    /// thinkTimeMax.
    /// </summary>
    public float thinkTime;
    public float thinkTimeMin;
    public float thinkTimeMax;
    
    /// <summary>
    /// When set, moveTo hands it to the path finder for the duration of the search, and
    /// onDrawGizmos draws it for robots.
    /// </summary>
    public UnimpedPathDebug unimpedPath = null;
    
    public Vector2 forward { set { tempForward = value; } }
    
    /// <summary>
    /// Positions that passed a tile check, shared by all AI modules; findSafePos appends each fresh
    /// success and prunes entries that have since become lava or wall.
    /// </summary>
    public static List<Vector2> staticSafePos = new List<Vector2>();
    
    /// <summary>
    /// Per-skill results of getAiSkillInfo, shared by every instance, keyed by the SkillData
    /// reference and never cleared.
    /// </summary>
    private static Dictionary<SkillData, AiSkillInfo> aiSkillInfoDic = new Dictionary<SkillData, AiSkillInfo>();
    
    protected override void start()
    {
        base.start();
        
        crt = owner as Creature;
    }
    
    protected override void update()
    {
        base.update();
        
        // Movement and thinking run only where this client controls the creature; a player must
        // also be a robot, so human-controlled players are never steered.
        bool bl = crt.isMine;
        if (crt is Player)
        {
            Player p = crt as Player;
            bl = p.isMine && p.isRobot;
        }
        
        if (bl)
        {
            updatePath();
            // The countdown keeps running while control is locked, because the lock check only
            // returns from updatePath.
            thinkTime -= Time.deltaTime;
        }
    }
    
    private void updatePath()
    {
        if (myGame.isLockControl) return;
        
        // When the creature cannot move, path and pathIndex are left untouched, so the walk
        // resumes once movement is allowed again.
        if (crt.canMove())
        {
            if (path != null && pathIndex < path.Length)
            {
                Vector2 goalPos = path[pathIndex];
                // Within 0.2 units the waypoint counts as reached; movingDir keeps its old value
                // this frame, and the next waypoint is steered to on the following frame.
                if (distance(goalPos, crt.pos, DisCompare.Less, 0.2f))
                {
                    pathIndex += 1;
                }
                else
                {
                    Vector2 dif = goalPos - crt.pos;
                    // Only the direction is passed on; the distance left to the waypoint does not
                    // scale it.
                    crt.movingDir = dif.normalized;
                }
            }
            else 
            {
                // No path, or the path is finished: clearing the direction stops the creature.
                crt.movingDir = Vector2.zero;
            }
        }

        // Facing turns gradually: 0.4 of the move direction is added and the sum normalized, e.g.
        // facing (1,0) while moving (0,1) gives (1,0.4), normalized to about (0.93,0.37).
        if (crt.movingDir != Vector2.zero)
        {
            tempForward += crt.movingDir * 0.4f;
            tempForward = tempForward.normalized;
            crt.forward = tempForward;
        }
    }

    public void moveTo(Vector2 _pos, bool checkLava = true)
    {
        // The debug object is attached only while this search runs and reset to null afterwards,
        // so it is tied to this call alone.
        myGame.pathFinding.currUnimpedPath = unimpedPath;
        path = myGame.pathFinding.find(crt.pos, _pos, checkLava);
        myGame.pathFinding.currUnimpedPath = null;
        
        // If the finder returns nothing, fall back to a one-point path that walks straight at the
        // target, ignoring obstacles and the lava check.
        if (path == null || path.Length == 0)
        {
            path = new Vector2[] { _pos };
        }
        
        pathIndex = 0;
    }
    
    /// <summary>
    /// Clearing path makes updatePath zero movingDir on the next frame the creature can move.
    /// </summary>
    public void stopMove()
    {
        path = null;
        pathIndex = 0;
    }
    
    public void moveToSafePos(Rect area = default(Rect))
    {
        // A default Rect means no area was given, so the whole-map sampler is used.
        if (area == default(Rect))
        {
            moveTo(findSafePos(false));
        }
        else
        {
            Vector2 tempPos = findSafePos(area);
            moveTo(tempPos);
        }
    }
    
    /// <summary>
    /// Tries up to 10 random points in 1..74 on each axis, rejecting any whose rounded tile holds a
    /// building, lava or a wall. Without nearest, the first valid point is returned; with nearest,
    /// all 10 samples are checked and the one with the smallest squared distance to the creature
    /// wins. If none passes, the result comes from staticSafePos, and if that also fails it stays
    /// Map.CENTER.
    /// </summary>
    public Vector2 findSafePos(bool nearest = false)
    {
        Vector2 rst = Map.CENTER;
        
        float dis = Mathf.Infinity;
        bool findSafeTile = false;
        
        for (int i = 0; i < 10; i  += 1)
        {
            float x = MyUtility.random(1f, 74f);
            float y = MyUtility.random(1f, 74f);
            
            int tx = Mathf.RoundToInt(x);
            int ty = Mathf.RoundToInt(y);
            
            if (myGame.mapModule.hasBuilding(tx, ty))
            {
                continue;
            }
            
            ushort tile = myGame.mapModule.getTile(tx, ty);
            bool isLava = Map.isLava(tile);
            bool isWall = Map.isWall(tile);
            
            if (!isLava && !isWall)
            {
                // The unrounded sample becomes the result, though walkability was judged on its
                // rounded tile.
                Vector2 tempPos = new Vector2(x, y);
                
                findSafeTile = true;
                if (nearest)
                {
                    float dis1 = distanceSqu(crt, tempPos);
                    if (dis1 < dis)
                    {
                        rst = tempPos;
                        dis = dis1;
                    }
                } else {
                    rst = tempPos;
                    break;
                }
            }
        }
        
        if (!findSafeTile)
        {
            // Fallback: start at a random cache entry and walk toward index 0, deleting entries
            // whose tile is now lava or wall, until one still qualifies; if every visited entry
            // fails, rst remains Map.CENTER.
            if (staticSafePos.Count > 0)
            {
                int idx = MyUtility.random(0, staticSafePos.Count);
                
                for (int i = idx; i >= 0; i -= 1)
                {
                    Vector2 tempPos = staticSafePos[i];
                    ushort tile = myGame.mapModule.getTile(tempPos);
                    bool isLava1 = Map.isLava(tile);
                    bool isWall1 = Map.isWall(tile);
                    if (!isLava1 && !isWall1)
                    {
                        rst = tempPos;
                        break;
                    }
                    staticSafePos.RemoveAt(i);
                }
            }
        }
        
        // Only freshly sampled results are cached, so the cache grows by one per successful sample
        // and fallback hits are not re-added.
        if (findSafeTile)
        {
            staticSafePos.Add(rst);
        }
        
        return rst;
    }
    
    /// <summary>
    /// Same sampling and cache fallback as the whole-map version, but the 10 samples are drawn
    /// inside area and the first valid one is taken.
    /// </summary>
    public Vector2 findSafePos(Rect area)
    {
        Vector2 rst = Map.CENTER;
        
        bool findSafeTile = false;
        
        for (int i = 0; i < 10; i  += 1)
        {
            float x = MyUtility.random(area.x, area.x + area.width);
            float y = MyUtility.random(area.y, area.y + area.height);
            
            int tx = Mathf.RoundToInt(x);
            int ty = Mathf.RoundToInt(y);
            
            if (myGame.mapModule.hasBuilding(tx, ty))
            {
                continue;
            }
            
            ushort tile = myGame.mapModule.getTile(tx, ty);
            bool isLava1 = Map.isLava(tile);
            bool isWall1 = Map.isWall(tile);
            if (!isLava1 && !isWall1)
            {
                Vector2 tempPos = new Vector2(x, y);
                findSafeTile = true;
                rst = tempPos;
                break;
            }
        }
        
        if (!findSafeTile)
        {
            if (staticSafePos.Count > 0)
            {
                int idx = MyUtility.random(0, staticSafePos.Count);
                
                for (int i = idx; i >= 0; i -= 1)
                {
                    Vector2 tempPos = staticSafePos[i];
                    ushort tile = myGame.mapModule.getTile(tempPos);
                    bool isLava1 = Map.isLava(tile);
                    bool isWall1 = Map.isWall(tile);
                    if (!isLava1 && !isWall1)
                    {
                        rst = tempPos;
                        break;
                    }
                    staticSafePos.RemoveAt(i);
                }
            }
        }
        
        if (findSafeTile)
        {
            staticSafePos.Add(rst);
        }
        
        return rst;
    }
    
    /// <summary>
    /// Returns the nearest entity of type T strictly closer than dis, or null. The radius is
    /// squared once so it can be compared with distanceSqu, then shrinks to each hit: dis 5 becomes
    /// 25, an entity at squared distance 16 is taken, and later ones must beat 16.
    /// </summary>
    public Entity searchEntity<T>(float dis, string[] targetKindID = null, string[] excludeKindID = null, bool avoidLava = true)
    {
        Entity rst = null;
        
        dis = dis * dis;
        
        // Loose items are matched by the kind of the item they carry, not by the entity's own
        // kindID.
        bool isStuffItem = typeof(T) == typeof(StuffItem);
        
        foreach (Entity item in myGame.world.allEntList)
        {
            if (item is T)
            {
                // Entities standing on lava are skipped entirely, not just ranked lower.
                if (avoidLava)
                {
                    ushort tile = myGame.mapModule.getTile(item.pos);
                    if (Map.isLava(tile)) continue;
                }
                
                string kindID;
                
                if (isStuffItem)
                {
                    kindID = (item as StuffItem).itemInfo.kindID;
                } else {
                    kindID = item.kindID;
                }
                
                // targetKindID, when given, is an allow-list; excludeKindID is then applied as a
                // deny-list, so an ID in both is excluded.
                if (targetKindID != null)
                {
                    bool hasKindID = false;
                    for (int i = 0; i < targetKindID.Length; i += 1)
                    {
                        if (kindID == targetKindID[i])
                        {
                            hasKindID = true;
                            break;
                        }
                    }
                    if (!hasKindID) continue;
                }
                
                if (excludeKindID != null)
                {
                    bool inExcludeKindID = false;
                    for (int i = 0; i < excludeKindID.Length; i += 1)
                    {
                        if (kindID == excludeKindID[i])
                        {
                            inExcludeKindID = true;
                            break;
                        }
                    }
                    if (inExcludeKindID) continue;
                }
                
                float curDis = distanceSqu(crt, item);
                if (curDis < dis)
                {
                    rst = item;
                    dis = curDis;
                }
            }
        }
        
        return rst;
    }
    
    /// <summary>
    /// Consumes the think slot: a true result refills thinkTime, so a second call in the same frame
    /// returns false. Creatures flagged dead, acting, isAttackBack or isTeleportLock never think,
    /// and their countdown is not refilled.
    /// </summary>
    public bool canThink()
    {
        if (!crt.isDead && !crt.isActing && !crt.isAttackBack && !crt.isTeleportLock && thinkTime < 0)
        {
            thinkTime = MyUtility.random(thinkTimeMin, thinkTimeMax);
            return true;
        }
        return false;
    }
    
    public AiSkillInfo getAiSkillInfo(SkillData skill)
    {
        // Skills without a group get null and are not cached.
        if (skill == null || skill.group == null) return null;
        
        AiSkillInfo info;
        if (aiSkillInfoDic.TryGetValue(skill, out info))
        {
            return info;
        }
        
        info = new AiSkillInfo();
        info.skill = skill;
        
        // The group's self flag takes precedence over the skill type. Melee reach is base distance
        // plus half the hit size plus a dash of 1.8 times dashPower, e.g. dis 1, size 2, dashPower
        // 1 gives dashDis 1.8 and range 3.8. Shots reach speed times lifetime, e.g. 10 × 0.5 = 5.
        // Other types keep range 0.
        if (skill.group.isForSelf)
        {
            info.isForSelf = true;
        }
        else if (skill.type == SkillType.Melee)
        {
            float dashDis = skill.dashPower * 1.8f;
            info.dashDis = dashDis;
            info.range = skill.dis + skill.size * 0.5f + dashDis;
        }
        else if (skill.type == SkillType.Shoot)
        {
            info.range = skill.speed * skill.lifeTime;
        }
        else if (skill.type == SkillType.AddBuff)
        {
            info.isForSelf = true;
        }
        
        aiSkillInfoDic.Add(skill, info);
        return info;
    }
    
    /// <summary>
    /// Editor gizmos for the main camera only: a green line along the smoothed facing, plus, when
    /// path debugging is on and the creature is a robot with a debug path object, that object and
    /// the yellow waypoint chain drawn from the creature.
    /// </summary>
    protected override void onDrawGizmos()
    {
        base.onDrawGizmos();

        if (Camera.current == Camera.main)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(crt.pos, crt.pos + tempForward);
            
            if (DebugModule.info.showPathFinding)
            {
                
                bool isRobot = false;
                if (crt is Player)
                {
                    isRobot = (crt as Player).isRobot;
                }
                
                if (isRobot && unimpedPath != null)
                {
                    unimpedPath.draw();
                    
                    Gizmos.color = Color.yellow;
                    if (path != null && path.Length > 0)
                    {
                        Gizmos.DrawLine(crt.pos, path[0]);
                        for (int i = 0; i < path.Length-1; i += 1)
                        {
                            Gizmos.DrawLine(path[i], path[i+1]);
                        }
                    }
                }
                
            }
        }
    }
}
