/*
 * Moves players between teleport points on the server. A static list shared by every instance is
 * filled from the world's entities by the first start that finds it empty, then sorted by
 * teleportIndex, which is copied from the point's level. Scene switches and clear() empty the list
 * again. On entry the level data's teleport type picks the destination and the player is flown
 * there. The destination records the player in comeHereList so its own onEnter doesn't send the
 * player straight back, and leaving that collider removes the record.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;
using System.Linq;
using LitJson;

public class TransferTeleport : AssetsPoint
{
    [ShowInInspector("coll")]
    public ColliderListener coll;
    /// <summary>
    /// Shared by all teleport points, so it must be emptied between scenes or points from the old
    /// scene stay in it.
    /// </summary>
    static List<TransferTeleport> teleportList = new List<TransferTeleport>();
    public static void clear()
    {
        TransferTeleport.teleportList.Clear();
    }

    public int teleportIndex;

    public List<Entity> comeHereList = new List<Entity>();

    protected override void start()
    {
        base.start();

        //只有伺服器可以決定生怪跟刷東西
        if (this.isServer)
        {
            coll.type = typeof(Entity);
            coll.onEnter = onEnter;
            coll.onExit = onExit;
        }

        // The destination lookup uses teleportIndex as a position in the sorted list, so the two
        // line up only when levels run 0, 1, 2 and so on without gaps.
        this.teleportIndex = this.level;
        if (teleportList.Count == 0)
        {
            foreach (Entity ent in myGame.world.allEntList)
            {
                TransferTeleport item = ent as TransferTeleport;
                if(item)
                    teleportList.Add(item);
            }
        }
        TransferTeleport.teleportList.Sort(delegate (TransferTeleport a, TransferTeleport b)
        {
            return a.teleportIndex.CompareTo(b.teleportIndex);
        });
    }
    public override void onSwitchScene()
    {
        base.onSwitchScene();
        teleportList.Clear();
    }
    void onEnter(object obj)
    {
        if (this.isServer)
        {
            Entity ent = obj as Entity;
            if (!(ent is Player))
            {
                return;
            }
            if (this.comeHereList.Contains(ent))
            {
                return;
            }

            TransferTeleport to = null;
            switch (myGame.ruleModule.levelData.teleportType)
            {
                case TeleportType.cycle:
                    // Cycle mode goes to the next point and wraps around: with three points, index
                    // 2 gives 3, which resets to 0.
                    int TransferToteleportIndex = this.teleportIndex + 1;
                    if(TransferToteleportIndex >= TransferTeleport.teleportList.Count)
                        TransferToteleportIndex = 0;
                    to = TransferTeleport.teleportList[TransferToteleportIndex];
                    break;
                case TeleportType.p2p_oneway:
                    // One-way pairs: even indices send to the next point (0 to 1, 2 to 3), while
                    // odd indices set no target, so nothing happens.
                    if (this.teleportIndex % 2 == 0)
                    {
                        TransferToteleportIndex = this.teleportIndex + 1;
                        to = TransferTeleport.teleportList[TransferToteleportIndex];
                    }
                    break;
            }

            if(to != null)
            {
                ent.flyTo(to.pos, false);
                to.comeHereList.Add(ent);
            }
        }
    }
    void onExit(object obj)
    {
        Entity ent = obj as Entity;
        this.comeHereList.Remove(ent);
    }
    #region UNetVersion

    void UNetVersion()
    {
    }
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool wroteSyncVarDirty = false;
        bool result;
        {
            result = (base.OnSerialize(writer, forceAll) || wroteSyncVarDirty);
        }
        return result;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
    #endregion
}
