/*
 * Network module that holds the registry of live Entity objects and the scene Transform they are
 * parented under. Entities join and leave allEntList through add and remove. Lookups by type or
 * kindID, the game start, game end and scene switch notifications, and destroyAll all walk that
 * list in order. start caches the object named MyWorld as the static worldLayer, which the static
 * add helpers and addToWorld use as the parent, so they depend on start having run. The mouse
 * helpers turn the pointer into a camera ray and return either the ray origin or the Entities hit
 * by a physics raycast.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
public class MyWorld : NetModuleBase {
    //======================================================
    /// <summary>
    /// 【所有Entity都要放在Worldlayer裡】
    /// </summary>
    public static Transform worldLayer;    //所有形體的parent
    /// <summary>
    /// 所有活著的Entity
    /// </summary>
    public List<Entity> allEntList = new List<Entity>();

    protected override void start()
    {
        base.start();
        // GameObject.Find needs an active object named MyWorld in the scene; without one this line
        // throws NullReferenceException.
        worldLayer = GameObject.Find("MyWorld").transform;
    }

    protected override void onGameEnd()
    {
        base.onGameEnd();
        // Each listed entity is destroyed with false, and the list is cleared afterwards so no
        // references outlive the game.
        for (int i = 0; i < allEntList.Count; i++)
        {
            allEntList[i].destroy(false);
        }
        allEntList.Clear();
        //把有意思的world扔掉,通常是button和Canvas之類,我不會強制摧毀
        if (worldLayer)
        {
            // Walks children from last to first, which keeps the remaining indices valid if
            // children are detached during the loop.
            for (int i = worldLayer.childCount - 1; i >= 0; i--)
            {
                Transform child = worldLayer.GetChild(i);
                if (child == null)
                {
                    continue;
                }
                GameObject lGameObject = child.gameObject;
                if (lGameObject == null)
                {
                    return;
                }
                // A child with an Entity gets its game-end callback and is then destroyed. Any
                // other child is destroyed with Object.Destroy.
                Entity ent = lGameObject.GetComponent<Entity>();
                if (ent)
                {
                    ent._onGameEnd();
                    ent.destroy(false);
                }
                else {
                    Destroy(lGameObject);
                }
            }
        }
    }
    protected override void onGameStart()
    {
        base.onGameStart();
        // Skips null slots, which includes entities whose GameObject has been destroyed (Unity's
        // null comparison).
        for (int i = 0; i < allEntList.Count; i++)
        {
            if (allEntList[i] != null)
            {
                allEntList[i]._onGameStart();
            }
        }
    }
    /// <param name="broadcast">指定true則client端會把非置頂ent全摧毀</param>
    public void destroyAll(bool broadcast = true)
    {
        // With broadcast, the ClientRpc runs _destroyAll on every client. UNet sends ClientRpc
        // calls only from the server, so this path has to run there.
        if (broadcast)
        {
            Rpc_destroyAll();
        }
        else
        {
            _destroyAll();
        }
    }
    //slot 專用,server與單機時立刻排上client執行
    [ClientRpc]
    void Rpc_destroyAll()
    {
        _destroyAll();
    }
    /// <summary>
    /// 不是slot專用
    /// </summary>
    void _destroyAll()
    {
        // Only entities whose isImportant is false are destroyed, and the list itself is not
        // cleared here.
        for (int i = 0; i < allEntList.Count; i++)
        {
            if (!allEntList[i].isImportant)
            {
                allEntList[i].destroy(false);
            }
        }
    }

    public Vector2 raycastFloor()
    {
        // No physics test is done. This returns the origin of the mouse ray on the camera's near
        // plane, cut down to Vector2 by dropping z, which for an orthographic camera is the world
        // point under the cursor.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        return ray.origin;
    }
    public Vector2 raycastFloor(Vector2 pos)
    {
        Ray ray = Camera.main.ScreenPointToRay(pos);
        return ray.origin;
    }

    public Entity raycastEntity()
    {
        Vector3 p;
        return raycastEntity(out p);
    }
    public Entity raycastEntity(out Vector3 point)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // RaycastAll returns hits in no guaranteed order, so the Entity returned is not always the
        // nearest. Only an Entity on the hit collider's own GameObject counts.
        RaycastHit[] hitArr = Physics.RaycastAll(ray);
        foreach (RaycastHit h in hitArr)
        {
            if (h.collider)
            {
                GameObject lGameObject = h.collider.gameObject;
                Entity ent = lGameObject.GetComponent<Entity>();
                if (ent)
                {
                    point = h.point;
                    return ent;
                }
            }
        }
        // point is zero when no entity is hit.
        point = Vector3.zero;
        return null;
    }
    /// <summary>
    /// 取得滑鼠次序下的Ents
    /// </summary>
    /// <returns></returns>
    public Entity[] raycastEntitys()
    {
        // Hits come in no guaranteed order. An entity with several colliders can appear more than
        // once.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hitArr = Physics.RaycastAll(ray);
        List<Entity> entList = new List<Entity>();
        foreach (RaycastHit h in hitArr)
        {
            if (h.collider)
            {
                GameObject lGameObject = h.collider.gameObject;
                Entity ent = lGameObject.GetComponent<Entity>();
                if (ent)
                {
                    entList.Add(ent);
                }
            }
        }
        return entList.ToArray();
    }

    public static Object instantiate(Object prefab, Vector3 pos, Quaternion rot)
    {
        return Instantiate(prefab, pos, rot);
    }
    public static void add(GameObject obj)
    {
        // Before start has set worldLayer, SetParent(null) moves the object to the scene root
        // instead.
        obj.transform.SetParent(worldLayer);
    }
    public static void add(Component comp)
    {
        comp.transform.SetParent(worldLayer);
    }
    public void addToWorld(Transform trans)
    {
        trans.parent = worldLayer;
    }
    public void addToWorld(Entity ent)
    {
        addToWorld(ent.transform);
    }

    public T getEntity<T>() where T : Entity
    {
        // Returns the first match in insertion order, or null.
        for (int i = 0; i < allEntList.Count; i++)
        {
            if (allEntList[i] is T)
            {
                return allEntList[i] as T;
            }
        }
        return null;
    }
    public List<T> getEntitys<T>() where T : Entity
    {
        List<T> arr = new List<T>();
        for (int i = 0; i < allEntList.Count; i++)
        {
            if (allEntList[i] is T)
            {
                arr.Add(allEntList[i] as T);
            }
        }
        return arr;
    }
    public Entity getEntity(string kindID)
    {
        for (int i = 0; i < allEntList.Count; i++)
        {
            // kindID is matched by exact string equality.
            if (allEntList[i].kindID == kindID)
            {
                return allEntList[i];
            }
        }
        return null;
    }
    public List<Entity> getEntitys(string kindID)
    {
        List<Entity> arr = new List<Entity>();
        for (int i = 0; i < allEntList.Count; i++)
        {
            if (allEntList[i].kindID == kindID)
            {
                arr.Add(allEntList[i]);
            }
        }
        return arr;
    }
    public void add(Entity ent)
    {
        // Duplicates are not checked, and List.Remove below drops only the first occurrence and
        // ignores entities not in the list.
        this.allEntList.Add(ent);
    }
    public void remove(Entity ent)
    {
        this.allEntList.Remove(ent);
    }

    //******************** 切換scene ******************
    public override void onSwitchScene()
    {
        base.onSwitchScene();
        // Adding to or removing from allEntList inside ent.onSwitchScene would make this foreach
        // throw InvalidOperationException.
        foreach(Entity ent in allEntList)
        {
            if(ent==null)
            {
                continue;
            }
            ent.onSwitchScene();
        }
    }
}
