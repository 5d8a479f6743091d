/*
 * Networked base object for things in the game world. On awake it registers with the game world.
 * Each frame it runs update() while isExist holds, and on the server it destroys the GameObject
 * once isExist turns false. destroy() either sends one client RPC that clears isExist or clears it
 * only locally, and OnDestroy then unregisters the entity and runs the onDestroy hook. Moves and
 * owner changes go out as ClientRpc calls that apply the change on each client. SubModules
 * attached with addSub get this entity as owner, are started, and get a byte index equal to their
 * place in the list.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;

public class Entity : MyNetMonoObject, IPosGetter
{
    public string kindID;
    public int level;
    /// <summary>
    /// Set after the first broadcast destroy, so repeated destroy() calls send the RPC only once.
    /// </summary>
    bool hasSendDestroy;
    public bool isExist = true;
    public bool isMine { get { return hasAuthority; } }
    public bool isSelf { get { return this == myGame.player; } }

    object[] prevValues;
    [SyncVar]
    public byte camp;
    public byte Networkcamp { set { camp = value; } get { return camp; } }
    public Entity owner;
    public Action<Vector2, bool> onFlyToAct;
    public bool isImportant; //在開啟調整畫面大小功能時也會保持顯示
    public bool dontSyncValue; //是否採用自訂遊戲功能, 不使用以Data為基礎的Value

    List<SubModule> subList = new List<SubModule>();

    public Rigidbody2D myRigidbody2D;
    public bool isInShadow = true;
    /// <summary>
    /// False once isExist is cleared; subclasses may narrow it further.
    /// </summary>
    public virtual bool isVisible { get { if (!isExist) return false; return true; } }
    public virtual bool isHide { get { return false; } }

    Vector2 _forward = Vector2.up;

    protected override void _awake()
    {
        base._awake();

        if (myGame == null)
            Debug.LogError(this, this);

        myGame.world.add(this);
        myGame.world.addToWorld(this);

        myRigidbody2D = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Only the server destroys the GameObject. On clients an entity with isExist false simply
    /// stops running update().
    /// </summary>
    void Update()
    {
        if (isExist)
            update();
        else
        {
            if (isServer)
                Destroy(gameObject);
        }
    }

    public SubModule getSub(int index)
    {
        return subList[index];
    }

    /// <summary>
    /// Start runs before index is assigned and before the sub is in subList, so Start cannot rely
    /// on index or on getSub finding it.
    /// </summary>
    protected void addSub(SubModule sub)
    {
        sub.owner = this;
        sub.Start();
        int idx = subList.Count;
        if (idx >= 255)
        {
            Debug.LogError("SubModule超出索引值");
        }
        sub.index = (byte)idx;
        subList.Add(sub);
    }

    /// <summary>
    /// With broadcast, isExist is cleared only when the RPC arrives, not directly here. Without
    /// broadcast, only this instance's flag is cleared.
    /// </summary>
    public void destroy(bool broadcast = true)
    {
        if (broadcast)
        {
            if (hasSendDestroy == false)
            {
                Rpc_destroy();
            }
            hasSendDestroy = true;
        }
        else
            isExist = false;
    }

    [ClientRpc]
    void Rpc_destroy()
    {
        isExist = false;
    }

    void OnDestroy()
    {
        // Unregisters from the world only if the game object still exists, then cancels pending
        // invokes and runs the subclass hook.
        if (myGame)
            myGame.world.remove(this);
        cancelInvoke(this);
        onDestroy();
    }

    public void flyTo(Vector2 targetPos, bool cameraFollow = false)
    {
        Rpc_flyTo(targetPos, cameraFollow);
    }

    [ClientRpc]
    void Rpc_flyTo(Vector2 targetPos, bool cameraFollow)
    {
        // oldPos is captured before the move, so onFlyToAct gets where the entity came from, after
        // onFlyTo has already seen the new position.
        var oldPos = pos;
        this.pos = targetPos;
        onFlyTo(targetPos, cameraFollow);

        if (onFlyToAct != null)
            onFlyToAct(oldPos, cameraFollow);
    }

    protected virtual void onFlyTo(Vector2 targetPos, bool cameraFollow) { }

    public void flyToSafePos(bool cameraFollow = false)
    {
        // Asks the map for a safe position starting from the world origin, then moves there
        // through the same RPC as flyTo.
        var pos = myGame.mapModule.safePos(Vector2.zero);
        flyTo(pos, cameraFollow);
    }

    protected override void onGameStart()
    {
        base.onGameStart();
        // Forwards game start to an EntityView on the same GameObject, if there is one.
        var view = GetComponent<EntityView>();
        if (view)
            view._onGameStart();
    }

    public virtual void onSwitchScene() { }

    /// <summary>
    /// Stores the caller's array reference as is; getPrevValueArr hands back that same array.
    /// </summary>
    public void setPrevValueArr(object[] arr) { prevValues = arr; }

    public object[] getPrevValueArr() { return prevValues; }

    public void setOwner(Entity ent)
    {
        owner = ent;
        // Clients get the GameObject and look up its Entity; a null owner is sent as null.
        Rpc_setOwner(ent ? ent.gameObject : null);
    }

    [ClientRpc]
    void Rpc_setOwner(GameObject obj)
    {
        owner = obj ? obj.GetComponent<Entity>() : null;
    }

    public virtual Vector2 pos
    {
        get { return transform.position; }
        // The Vector2 becomes a Vector3 with z set to 0.
        set { transform.position = value; }
    }

    public Vector2 forward
    {
        get { return _forward; }
        set { _forward = value; }
    }

    /// <summary>
    /// Picks a grid cell next to this entity on the way to point. Both positions are rounded to
    /// whole cells. If point's cell is one of the 8 neighbours, that cell is returned directly; for
    /// example, pos (0,0) and point (1.2,0.9) give (1,1).
    /// </summary>
    public Vector2 getForwardPoint(Vector2 point)
    {
        int x0 = Mathf.RoundToInt(pos.x);
        int y0 = Mathf.RoundToInt(pos.y);
        int x1 = Mathf.RoundToInt(point.x);
        int y1 = Mathf.RoundToInt(point.y);
        int subX = Mathf.Abs(x0 - x1);
        int subY = Mathf.Abs(y0 - y1);
        if ((subX + subY > 0) && subX <= 1 && subY <= 1)
        {
            return new Vector2(x1, y1);
        }

        Vector2 from = new Vector2((point.x - pos.x), (point.y - pos.y));
        float angle = MyUtility.v2ToAngle(from);
        // Shifting by 22 lets each 45-degree sector straddle its direction. For example, 350
        // becomes 372, wraps to 12 and gives sector 0.
        angle += 22f;
        if (angle > 360f) angle -= 360f;
        int dirIdx = Mathf.FloorToInt(angle / 45);
        // An angle of 338 becomes exactly 360, which is not wrapped and gives 8, so it is clamped
        // to 7.
        if (dirIdx >= 8) dirIdx = 7;
        // The sector index selects a row of x/y offsets in MyUtility.near_8, which is added to the
        // rounded own cell.
        float xEnd = x0 + MyUtility.near_8[dirIdx, 0];
        float yEnd = y0 + MyUtility.near_8[dirIdx, 1];
        return new Vector2(xEnd, yEnd);
    }

    public void playSound(string soundName, float volume = 1f, float pitch = 1f)
    {
        var req = new SoundRequest();
        req.name = soundName;
        req.volume = volume;
        req.pitch = pitch;
        req.ent = this;
        soundMod.play(req);
    }

    /// <summary>
    /// Overwrites req.ent with this entity before playing.
    /// </summary>
    public void playSound(SoundRequest req)
    {
        req.ent = this;
        soundMod.play(req);
    }
}
