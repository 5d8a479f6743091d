/*
 * Places and clears footprint entities on map tiles; the server decides, and ClientRpc calls carry
 * resets and clears. entGrid records, per tile index, the footprint entity last placed there.
 * createFootprint refreshes a same-kind Minion already on the tile, and otherwise spawns a new one
 * on a tile free of buildings and lava; _createFootprint places it at the tile's position, clears
 * the old occupant and then either records the new entity in entGrid or registers it as a
 * building. createSmoke summons a smoke-bomb skill at a position.
 */
using UnityEngine;
using UnityEngine.Networking;

public class FootprintModule : NetModuleBase
{
    /// <summary>
    /// 表示一块格子的实体
    /// </summary>
    private Entity[] entGrid = new Entity[5776];
    
    /// <summary>
    /// Parallel arrays from data: a footprint name, and whether that kind is tracked in entGrid
    /// rather than as a building.
    /// </summary>
    private string[] footprintList;
    private bool[] isFootprint;
    
    protected override void start()
    {
        base.start();
        
        footprintList = data.footprintNames;
        isFootprint = data.isFootprintArr;
    }
    
    public void createSmoke(Entity self, Vector2 pos, byte level)
    {
        if (!isServer)
        {
            return;
        }
        
        UseSkillRequest request = new UseSkillRequest();
        SkillData sd = data.getSkillData("common_smokeBomb");
        sd = data.getSkillData("common_smokeBomb", 1);
        request.skill = sd;
        
        myGame.battleModule.sysSummon(self, request, pos);
    }
    
    public void clearFootprint(int x, int y, bool broadcast = true)
    {
        if (isNotServer)
        {
            return;
        }
        
        int index = Map.getIndex(x, y);
        
        if (entGrid[index] != null)
        {
            // Only tiles with a recorded entity trigger the RPC.
            CallRpc_clearFootprint((ushort)index);
        }
    }
    
    public void CallRpc_clearFootprint(ushort gridIndex) { Rpc_clearFootprint(gridIndex); }
    [ClientRpc]
    private void Rpc_clearFootprint(ushort gridIndex)
    {
        _clearFootprint(gridIndex);
    }
    
    /// <summary>
    /// Destruction happens only on the server: AssetsPoint entries die through dead(), and other
    /// entities are destroyed directly.
    /// </summary>
    private void _clearFootprint(ushort gridIndex)
    {
        Entity ent = entGrid[gridIndex];
        
        AssetsPoint ap = ent as AssetsPoint;
        if (ap)
        {
            if (isServer)
            {
                ap.dead();
            }
        }
        else if (ent)
        {
            if (isServer)
            {
                ent.destroy(true);
            }
        }
    }
    
    public void createFootprint(Entity self, Vector2 pos, string footprintName, int level, string nextSkillSetting = null)
    {
        if (isNotServer)
        {
            return;
        }
        
        int x = Mathf.RoundToInt(pos.x);
        int y = Mathf.RoundToInt(pos.y);
        
        ushort gridIndex = (ushort)Map.getIndex(x, y);
        // 判断在这个位置是否存在这个足迹
        bool shouldCreate = true;
        
        Entity oldEnt = entGrid[gridIndex];
        
        // A Minion of the same kind already on the tile gets its lifetime reset to the new level
        // instead of being replaced.
        if (oldEnt != null && oldEnt.kindID == footprintName)
        {
            Minion m = oldEnt as Minion;
            if (m)
            {
                CallRpc_resetFootprint(gridIndex, (byte)level);
                shouldCreate = false;
            }
        }
        
        if (shouldCreate)
        {
            bool hasBuilding = myGame.mapModule.hasBuilding(x, y);
            ushort tile = myGame.mapModule.getTile(x, y);
            
            bool isLava = Map.isLava(tile);
            
            if (!hasBuilding && !isLava)
            {
                int footprintIndex = -1;
                // There is no break, so if a name repeats, the last matching index is used.
                for (int i = 0; i < footprintList.Length; i += 1)
                {
                    if (footprintList[i] == footprintName)
                    {
                        footprintIndex = i;
                    }
                }
                if (footprintIndex < 0)
                {
                    Debug.LogError("找不到footprint:"+footprintName);
                    return;
                }
                
                _createFootprint(gridIndex, footprintIndex, level, self, nextSkillSetting);
            }
        }
    }
    
    public void CallRpc_resetFootprint(ushort gridIndex, byte level) { Rpc_resetFootprint(gridIndex, level); }
    [ClientRpc]
    private void Rpc_resetFootprint(ushort gridIndex, byte level)
    {
        Entity ent = entGrid[gridIndex];
        
        Minion m = ent as Minion;
        if (m)
        {
            m.resetLifetime(level);
        }
    }
    
    private void _createFootprint(ushort gridIndex, int footprintIndex, int level, Entity self, string nextSkillSetting = null)
    {
        string sname = footprintList[footprintIndex];
        
        // The entity is placed at the tile's position from the grid index, not at the raw pos
        // passed to createFootprint.
        Vector2 pos = Map.getPos(gridIndex);
        Entity newEnt = myGame.entityFactory.create(sname, pos, (byte)level);
        
        if (self)
        {
            newEnt.Networkcamp = 99;
            newEnt.owner = self;
        }
        
        // 清除旧的
        _clearFootprint(gridIndex);
        
        // Only kinds flagged as footprints are tracked per tile; others are handed to the map as
        // buildings.
        if (isFootprint[footprintIndex])
        {
            entGrid[gridIndex] = newEnt;
        }
        else
        {
            myGame.mapModule.addBuilding(newEnt, -1, -1, false);
        }
        
        // 看看backSkill
        
        Minion m = newEnt as Minion;
        // If a follow-up skill is named and the new entity is a Minion, the skill is assigned and
        // its sound played at the tile.
        if (m && !string.IsNullOrEmpty(nextSkillSetting))
        {
            SkillData sd = data.getSkillData(nextSkillSetting);
            m.setSkill(sd);
            
            myGame.battleModule.playSkillSound(sd, pos, true);
        }
    }
}
