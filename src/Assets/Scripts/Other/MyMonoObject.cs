/*
 * Base for the project's MonoBehaviours that caches references to shared subsystems from
 * MyApp.instance and turns Unity's messages into overridable lowercase hooks. Awake runs _awake
 * then awake, and Start runs _start then start only once. MyApp broadcasts game start and end
 * through _onGameStart and _onGameEnd. The remaining members are shorthands that hand distance
 * checks to DisComputer, delayed calls to InvokeManager and text lookup to the string table.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class MyMonoObject : MonoBehaviour
{
    //---常用物件參照
    protected MyApp myApp;
    protected Database data; //資料庫
    protected NetManager net; //網路管理器
    protected UIManager ui; //UI 管理器
    protected SaveModule save; //本機存檔模組
    protected MySteam steam;
    protected SoundModule soundMod;

    protected MyGame myGame
    {
        get
        {
            return myApp.myGame;
        }
    }

    /// <summary>
    /// Set after the first run, so a manual call to the public Start and Unity's own call run the
    /// start hooks only once.
    /// </summary>
    bool hasStart;

    void Awake()
    {
        // MyApp.instance may still be null here; Start tries again, and setupMyApp fills the
        // fields only once it finds an instance.
        setupMyApp();
        _awake();
        awake();
    }

    public void Start()
    {
        if (!hasStart)
        {
            setupMyApp();
            _start();
            start();
            hasStart = true;
        }
    }

    void setupMyApp()
    {
        // Once myApp is set, the cached fields are not refreshed, so they keep whatever MyApp held
        // at that moment; for example, ui stays null if it had not yet been found.
        if (myApp == null)
        {
            myApp = MyApp.instance;
            if (myApp != null)
            {
                data = myApp.data;
                net = myApp.net;
                ui = myApp.ui;
                save = myApp.saveModule;
                steam = myApp.steam;
                soundMod = myApp.soundMod;
            }
        }
    }

    public void _onGameStart()
    {
        onGameStart();
    }

    public void _onGameEnd()
    {
        onGameEnd();
    }

    void Update()
    {
        update();
    }

    void FixedUpdate()
    {
        fixedUpdate();
    }

    void LateUpdate()
    {
        lateUpdate();
    }

    void OnDestroy()
    {
        onDestroy();
    }

    void OnDrawGizmos()
    {
        onDrawGizmos();
    }

    protected virtual void _awake()
    {
    }

    protected virtual void awake()
    {
    }

    protected virtual void _start()
    {
    }


    protected virtual void start()
    {
    }

    protected virtual void onGameStart()
    {

    }

    protected virtual void onGameEnd()
    {

    }

    protected virtual void update()
    {

    }

    protected virtual void fixedUpdate()
    {

    }


    protected virtual void lateUpdate()
    {

    }

    protected virtual void onDestroy()
    {
    }

    protected virtual void onDrawGizmos()
    {

    }

    #region 距離計算
    protected float distance(IPosGetter entA, IPosGetter entB)
    {
        return DisComputer.distance(entA, entB);
    }
    protected float distance(IPosGetter ent, Vector2 pos)
    {
        return DisComputer.distance(ent, pos);
    }
    protected float distance(Vector2 pos, IPosGetter ent)
    {
        return DisComputer.distance(pos, ent);
    }

    protected float distance(Vector2 posA, Vector2 posB)
    {
        return DisComputer.distance(posA, posB);
    }

    protected float distanceSqu(IPosGetter entA, IPosGetter entB)
    {
        return DisComputer.distanceSqu(entA, entB);
    }
    protected float distanceSqu(IPosGetter ent, Vector2 pos)
    {
        return DisComputer.distanceSqu(ent, pos);
    }
    protected float distanceSqu(Vector2 pos, IPosGetter ent)
    {
        return DisComputer.distanceSqu(pos, ent);
    }

    protected float distanceSqu(Vector2 posA, Vector2 posB)
    {
        return DisComputer.distanceSqu(posA, posB);
    }

    /// <summary>
    /// These overloads return the outcome of comparing the distance with dis using the given
    /// DisCompare.
    /// </summary>
    protected bool distance(IPosGetter entA, IPosGetter entB, DisCompare compare, float dis)
    {
        return DisComputer.distance(entA, entB, compare, dis);
    }
    protected bool distance(IPosGetter ent, Vector2 pos, DisCompare compare, float dis)
    {
        return DisComputer.distance(ent, pos, compare, dis);
    }
    protected bool distance(Vector2 pos, IPosGetter ent, DisCompare compare, float dis)
    {
        return DisComputer.distance(pos, ent, compare, dis);
    }

    protected bool distance(Vector2 posA, Vector2 posB, DisCompare compare, float dis)
    {
        return DisComputer.distance(posA, posB, compare, dis);
    }
    #endregion

    #region Invoke
    protected void invoke(Action action, float time, float repeatRate = 0)
    {
        // Passes this object as the owner, the same kind of key that cancelInvoke(object) accepts.
        InvokeManager.invoke(this, action, time, repeatRate);
    }

    protected bool isInvoking(Action action)
    {
        return InvokeManager.isInvoking(action);
    }

    protected void cancelInvoke(Action action)
    {
        InvokeManager.cancelInvoke(action);
    }

    protected void cancelInvoke(object obj)
    {
        InvokeManager.cancelInvoke(obj);
    }
    #endregion


    protected bool isServer
    {
        get
        {
            // True on the server or host side of UnityEngine.Networking.
            return NetworkServer.active;
        }
    }
    protected string getStr(string key)
    {
        return myApp.stringTable.get(key);
    }
    protected string getStr(string key, int option)
    {
        return myApp.stringTable.get(key, option);
    }
}
