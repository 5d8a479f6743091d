/*
 * Base NetworkBehaviour that turns Unity's message methods into overridable lower-case hooks and
 * caches references to the app-wide managers. Awake and Start both pull the managers from
 * MyApp.instance, then call the underscore hook before the plain one (_awake then awake, _start
 * then start). Start is public and guarded by hasStart, so calling it by hand before Unity does
 * runs the start hooks only once. The other helpers forward to DisComputer, InvokeManager and the
 * string table, and the rpc methods are empty virtual hooks for subclasses.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 「網路每個檔案都應繼承此class」
/// </summary>
public class MyNetMonoObject : NetworkBehaviour
{
    //***************************************** 參照 **********************
    protected MyApp myApp;
    /// <summary>
    /// 遊戲資料
    /// </summary>
    protected Database data;    //遊戲資料
    /// <summary>
    /// 網路管理
    /// </summary>
    protected NetManager net;       //網路管理
    /// <summary>
    /// 畫面管理
    /// </summary>
    protected UIManager ui;         //畫面管理

    /// <summary>
    /// 存檔
    /// </summary>
    protected SaveModule save;      //存檔
    protected MySteam steam;        //steam API
    protected SoundModule soundMod; //音效

    /// <summary>
    /// Reads through myApp, so it throws NullReferenceException if MyApp.instance was still null
    /// when setupMyApp ran.
    /// </summary>
    protected MyGame myGame {
        get { return myApp.myGame; }
    }

    /// <summary>
    /// Set after the first Start so the start hooks run only once per object.
    /// </summary>
    bool hasStart = false;

    //***************************************** unity **********************
    //unity把start,awake改成private了,現在要用的新名稱
    private void Awake ()
    {
        // References are filled in Awake so they are ready before any object's Start.
        setupMyApp();
        _awake();
        awake( );
    }
    
    public new void Start ()
    {
        if (!hasStart)
        {
            // setupMyApp is tried again here in case MyApp.instance was still null during Awake.
            setupMyApp();
            _start();
            start();
            hasStart = true;
        }
    }
    void setupMyApp()
    {
        // Does nothing once myApp is set. If MyApp.instance is null, every reference stays null
        // and the next call tries again.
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
    /// <summary>
    /// Public bridges so other classes, such as MyWorld, can trigger the protected game start and
    /// game end hooks.
    /// </summary>
    public void _onGameStart()
    {
        onGameStart();
    }
    public void _onGameEnd()
    {
        onGameEnd();
    }
    // Update is called once per frame
    void Update ()
    {
        update();
    }
    void FixedUpdate ()
    {
        fixedUpdate();

    }
    void LateUpdate()
    {
        lateUpdate( );
    }
    void OnDestroy()
    {
        onDestroy();
    }
    void OnDrawGizmos()
    {
        onDrawGizmos();
    }
    //stub
    protected virtual void _awake()
    {

    }
    protected virtual void awake( )
    {

    }
    protected virtual void _start()
    {

    }
    protected virtual void start( )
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
    //***************************************** DisCompere *****************************
    /// <summary>
    /// 計算2ent距離,速度超快
    /// </summary>
    /// <param name="entA"></param>
    /// <param name="entB"></param>
    /// <returns></returns>
    protected float distance(IPosGetter entA, IPosGetter entB)
    {
        // The distance and distanceSqu overloads forward straight to DisComputer, so argument
        // order and types choose the matching DisComputer overload.
        return(DisComputer.distance(entA,entB));
    }
    /// <summary>
    /// 計算2ent距離,速度超快
    /// </summary>
    /// <param name="entA"></param>
    /// <param name="entB"></param>
    /// <returns></returns>
    protected float distance(IPosGetter ent, Vector2 pos)
    {
        return (DisComputer.distance(ent, pos));
    }
    /// <summary>
    /// 計算2ent距離,速度超快
    /// </summary>
    /// <param name="entA"></param>
    /// <param name="entB"></param>
    /// <returns></returns>
    protected float distance(Vector2 pos, IPosGetter ent)
    {
        return (DisComputer.distance(pos, ent));
    }
    /// <summary>
    /// 計算2ent距離,速度超快
    /// </summary>
    /// <param name="entA"></param>
    /// <param name="entB"></param>
    /// <returns></returns>
    protected float distance(Vector2 posA, Vector2 posB)
    {
        return (DisComputer.distance(posA, posB));
    }

    //distanceSqu
    protected float distanceSqu(IPosGetter entA, IPosGetter entB)
    {
        return (DisComputer.distanceSqu(entA, entB));
    }
    protected float distanceSqu(IPosGetter ent, Vector2 pos)
    {
        return (DisComputer.distanceSqu(ent, pos));
    }
    protected float distanceSqu(Vector2 pos, IPosGetter ent)
    {
        return (DisComputer.distanceSqu(pos, ent));
    }
    protected float distanceSqu(Vector2 posA, Vector2 posB)
    {
        return (DisComputer.distanceSqu(posA, posB));
    }

    /// <summary>
    /// These overloads return the result of comparing the distance against dis with the given
    /// DisCompare instead of the distance itself.
    /// </summary>
    protected  bool distance(IPosGetter entA, IPosGetter entB, DisCompare compare, float dis)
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
    //***************************************** Invoke *********************
    /// <summary>
    /// 你可以執行此函數,在秒數time後執行action
    /// </summary>
    /// <param name="action">執行內容</param>
    /// <param name="time">秒數,可0或負</param>
    /// <param name="repeatRate">預設0,每幾秒重複一次</param>
    protected void invoke(System.Action action, float time,float repeatRate=0)
    {
        // Passes this as the owner, which cancelInvoke(object) later uses to cancel every action
        // this object queued.
        InvokeManager.invoke(this,action,time,repeatRate);
    }

    /// <summary>
    /// 是否正在invoke
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    protected bool isInvoking(System.Action action)
    {
        return InvokeManager.isInvoking(action);
    }

    /// <summary>
    /// 取消Invoke
    /// </summary>
    /// <param name="action"></param>
    protected void cancelInvoke(System.Action action)
    {
        // A System.Action argument binds to this overload. Cancelling by owner needs the object
        // overload below, called with this.
        InvokeManager.cancelInvoke(action);
    }
    /// <summary>
    /// 取消所有此物件建立的Invoke Action
    /// </summary>
    /// <param name="obj">用this呼叫</param>
    protected void cancelInvoke(object obj)
    {
        InvokeManager.cancelInvoke(obj);
    }
    //***************************************** Rpc wrap *******************
    /// <summary>
    /// 檢查有沒有handler可以執行rpc
    /// 而且如果func等於"" ,server過來client沒handler忽略就好
    /// 通常解註冊element時使用
    /// </summary>
    /// <param name="func"></param>
    protected virtual void rpc(string func, byte target, params object[] args)
    {

    }

    /// <summary>
    /// Empty in this class, like rpc, rpcOther and rpcServer, so nothing is sent unless a subclass
    /// overrides them.
    /// </summary>
    protected virtual void rpcAll(string func, params object[] args)
    {

    }
    protected virtual void rpcOther(string func, params object[] args)
    {

    }

    protected virtual void rpcServer(string func, params object[] args)
    {

    }


    protected string getStr(string key)
    {
        // Needs myApp to be set, or this throws NullReferenceException.
        return myApp.stringTable.get(key);
    }
    protected string getStr(string key,int option)
    {
        return myApp.stringTable.get(key, option);
    }
    //***************************************** 工具 ***********************
    /// <summary>
    /// 函數optimize
    /// 檢查不是server就寫錯誤紀錄而且return 是的話繼續
    /// </summary>
    protected bool isNotServer
    {
        get {
            // Returns true and logs an error when not on the server, so callers can write if
            // (isNotServer) return; as a guard.
            if (!isServer)
            {
                Debug.LogError("只能在server操作");
                return true;
            }else
            {
                return false;
            }
        }
    }

}
