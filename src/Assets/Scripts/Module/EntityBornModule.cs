/*
 * Respawns entities from registered spawn rules. add allocates a rule's slot array and spawns its
 * initial entities at once; update adds elapsed time per rule and, each time freq is reached,
 * applyBorn fills the first empty slot at a safe map position.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

public class EntityBornModule : NetModuleBase
{
    private List<EntityBornInfo> list = new List<EntityBornInfo>();
    
    public void clear()
    {
        list.Clear();
    }
    
    protected override void onGameEnd()
    {
        base.onGameEnd();
        
        clear();
    }

    protected override void update()
    {
        base.update();
        
        foreach (EntityBornInfo item in list)
        {
            // Subtracting freq keeps the leftover time; each rule spawns at most once per frame,
            // even after a long frame.
            item.time += Time.deltaTime;
            if (item.time >= item.freq)
            {
                applyBorn(item);
                item.time -= item.freq;
            }
        }
    }
    
    private void applyBorn(EntityBornInfo ebd)
    {
        // When every slot is taken nothing spawns; a slot frees up only once its entry compares
        // equal to null.
        int index = -1;
        for (int i = 0; i < ebd.entArr.Length; i += 1)
        {
            if (ebd.entArr[i] == null)
            {
                index = i;
                break;
            }
        }
        if (index >= 0)
        {
            Vector2 pos = Vector2.zero;
            if (ebd.area == default(Rect))
            {
                pos = myGame.mapModule.safePos(default(Vector2), 0, 0, default(Rect), ebd.dodgeMess, true);
            }
            else
            {
                pos = myGame.mapModule.safePos(default(Vector2), 0, 0, ebd.area, ebd.dodgeMess, true);    
            }
            
            // A zero position counts as a failed search, and the spawn is skipped with an error
            // log.
            if (pos == Vector2.zero)
            {
                Debug.LogError("找不到空位");
                return;
            }
            
            if (ebd.onGrid)
            {
                pos = MyUtility.round(pos);
            }
            
            Entity newEnt = myGame.entityFactory.create(ebd.kindID, pos);
            if (ebd.moveInArea && newEnt is Jellyfish)
            {
                Jellyfish jf = newEnt as Jellyfish;
                jf.NetworkmoveArea = ebd.area;
            }
            
            if (newEnt is StorageBox && ebd.getItemInfos != null)
            {
                StorageBox box = newEnt as StorageBox;
                box.addItemInfos(ebd.getItemInfos());
            }
            
            ebd.entArr[index] = newEnt;
        }
    }
    
    public void add(EntityBornInfo ebd)
    {
        ebd.entArr = new Entity[ebd.maxCount];
        list.Add(ebd);
        
        // Initial spawns beyond maxCount find no free slot and do nothing.
        for (int i = 0; i < ebd.initCount; i += 1)
        {
            applyBorn(ebd);
        }
    }
}
