/*
 * Creates networked entities on the server. A prefab is instantiated and spawned with
 * NetworkServer.Spawn. Then kindID, level and custom values are applied on the server and, through
 * a ClientRpc, on each client; the RPC skips the server side so a host does not apply them twice.
 * Items are created the same way, with their ItemInfo and bounce power sent to clients.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class EntityFactory : NetModuleBase
{
    public Entity create(string kindID, Vector2 pos, byte level = 0, bool spawn = true)
    {
        // Returns null on clients.
        if (isNotServer) return null;
        var prefab = data.getEntityPrefab(kindID);
        if (prefab == null)
        {
            return null;
        }
        // A missing NetworkIdentity or Entity is only logged, and creation continues.
        var obj = createObject(prefab, pos);
        if (obj.GetComponent<NetworkIdentity>() == null)
            Debug.LogErrorFormat("元件{0}上找不到NetworkIdentity", kindID);
        var ent = obj.GetComponent<Entity>();
        if (ent == null)
            Debug.LogErrorFormat("元件{0}上找不到Entity", kindID);

        // With spawn false, the object is neither spawned nor given custom values, and the caller
        // must do both.
        if (spawn)
        {
            NetworkServer.Spawn(obj);
            setupCustomValue(ent, kindID, level);
        }

        return ent;
    }

    public Bullet createBullet(string kindID, Vector2 pos, byte level)
    {
        // Every bullet uses the default bullet prefab; kindID only selects the custom values
        // applied to it.
        string bulletID = data.defaultBulletID;
        var prefab = data.getEntityPrefab(bulletID);
        if (prefab == null)
        {
            return null;
        }

        var obj = createObject(prefab, pos);
        var b = obj.GetComponent<Bullet>();
        NetworkServer.Spawn(obj);
        setupCustomValue(b, kindID, level);
        return b;
    }

    public void setupCustomValue(Entity ent, string kindID, byte level = 0)
    {
        _setupCustomValue(ent, kindID, level);
        Rpc_setupCustomValue(ent.gameObject, kindID, level);
    }

    [ClientRpc]
    void Rpc_setupCustomValue(GameObject obj, string kindID, byte level)
    {
        if (!isServer)
        {
            var ent = obj.GetComponent<Entity>();
            _setupCustomValue(ent, kindID, level);
        }
    }

    void _setupCustomValue(Entity ent, string kindID, byte level)
    {
        ent.kindID = kindID;
        ent.level = level;

        var arr = data.entityValueContainer.getCustomValue(kindID);
        CustomValue.setup(ent, arr);
    }

    public StuffItem createItem(ItemInfo item, Vector2 pos, float boundsPower)
    {
        if (isNotServer) return null;
        var prefab = data.stuffIconPrefab;
        var obj = createObject(prefab, pos);
        var stuff = obj.GetComponent<StuffItem>();
        NetworkServer.Spawn(obj);
        stuff.kindID = item.data.kindID;
        stuff.itemInfo = item;
        stuff.boundsPower = boundsPower;
        Rpc_createItem(obj, item, boundsPower);
        return stuff;
    }

    [ClientRpc]
    void Rpc_createItem(GameObject obj, ItemInfo item, float boundsPower)
    {
        var stuff = obj.GetComponent<StuffItem>();
        stuff.kindID = item.data.kindID;
        stuff.itemInfo = item;
        stuff.boundsPower = boundsPower;
    }

    GameObject createObject(GameObject prefab, Vector2 pos = new Vector2(), Quaternion quat = new Quaternion())
    {
        GameObject obj = null;
        // A zero position counts as none, so the prefab's own position is used. Asking for the
        // origin therefore gives the prefab's position.
        if (pos == default(Vector2))
            obj = UnityEngine.Object.Instantiate(prefab);
        else
        {
            // A default Quaternion is all zeros, not a valid rotation, so it is replaced with
            // identity.
            if (quat == default(Quaternion))
                quat = Quaternion.identity;
            obj = UnityEngine.Object.Instantiate(prefab, pos, quat) as GameObject;
        }
        return obj;
    }
}
