/*
 * Implements a door and a teleport trigger, each fired by a Player entering a collider. On the
 * server, a door touch is sent to all clients. Each client opens the door only if the player holds
 * buffName and onTriggerAct is set. The teleport trigger moves players to the forest route once,
 * for a player holding data.routeKey.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;

/// <summary>
/// 給誰碰到都可以開的門，但是只有帶有key這個buff的才可以開
/// </summary>
public class Door : AssetsPoint
{
    [ShowInInspector("對應buffName")]
    public string buffName;
    public Action onTriggerAct;

    [ShowInInspector("coll")]
    public ColliderListener coll;
    [ShowInInspector("block")]
    public GameObject block;

    [ShowInInspector("final的傳送位置用的coll")]
    public ColliderListener teleColl;

    /// <summary>
    /// Cleared after the first teleport, so later entries into teleColl do nothing.
    /// </summary>
    private bool keyOnce = true;

    public byte viewSelect = 0;

    /// <summary>
    /// 同NetworkBehaviour的OnDeserialize及OnSerialize，
    /// 當有gameobject有放在rpc或是cmd的參數上
    /// </summary>
    #region RPC||CMD

    #endregion

    #region override-unity

    // Use this for initialization
    protected override void start()
    {
        base.start();

        if (coll)
        {
            coll.type = typeof(Player);
            coll.onEnter = onEnter;
        }

        if (teleColl)
        {
            teleColl.type = typeof(Player);
            teleColl.onEnter = onEnterTeleport;
        }
    }

    #endregion

    #region method
    public void setViewSelect(byte index)
    {
        Rpc_setViewSelect(index);
    }
    private void Rpc_setViewSelect(byte index)
    {
        viewSelect = index;
    }
    private void onEnter(System.Object _obj)
    {
        Player p = _obj as Player;
        if (p)
        {
            // Players being knocked back do not trigger the door.
            if (p.isAttackBack)
                return;

            if (isServer)
            {
                // 如果有帶key的player，就通知大家要開門
                Rpc_onEnter(p.gameObject);
            }
        }
    }

    [ClientRpc]
    private void Rpc_onEnter(GameObject pObj)
    {
        Player p = pObj.GetComponent<Player>();
        // Runs on every client, so each one hides its own block. The sound plays only while the
        // block is still visible, so opening an open door is silent.
        if (!string.IsNullOrEmpty(buffName) && p.hasBuff(buffName) && onTriggerAct != null)
        {
            onTriggerAct();
            if (block.activeSelf)
                playSound("object_door_open", 1.0f, 1.0f);
            block.SetActive(false);
        }
    }

    public void onSetDoorElement(byte element)
    {
        Rpc_onSetDoorElemen(element);
    }

    [ClientRpc]
    private void Rpc_onSetDoorElemen(byte element)
    {
        viewSelect = element;
    }

    private void onEnterTeleport(System.Object obj)
    {
        Player p = obj as Player;
        // Server only. The route key check and keyOnce make the teleport happen once per door.
        if (isServer && p.hasBuff(data.routeKey) && keyOnce)
        {
            myGame.ruleModule.playerRemoveBossChallengeBuff();
            // 傳到forest-1
            myGame.ruleModule.routeTeleplot(LevelElement.forest, false);
            keyOnce = false;
        }
    }
    #endregion
}
