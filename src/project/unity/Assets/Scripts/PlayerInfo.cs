/*
 * Plain data for one player. PlayerInfo holds identity, connection and hero choice fields and
 * links to the player's GameObject, exposing its Player component through ent. Its PlayerRecord
 * collects per-game results and purchases.
 */
using System.Collections.Generic;
using UnityEngine;
public class PlayerInfo
{
    /// <summary>
    /// server 分配號碼,與玩家顏色代表座標有關
    /// </summary>
    public byte index;
    /// <summary>
    /// client gameObject
    /// </summary>
    public GameObject _ent;
    public string userName;
    /// <summary>
    /// 連線時server是第幾號connection
    /// </summary>
    public int clientIndex;
    /// <summary>
    /// 是否機器人
    /// </summary>
    public bool isRobot;
    public int heroIndex;
    public int skinIndex;
    public bool isSelf;
    public byte level;
    public bool isDisconnected=false;

    /// <summary>
    /// Each PlayerInfo starts with its own record, and the record setter can replace it.
    /// </summary>
    private PlayerRecord _record = new PlayerRecord();
    //**************** propertys *********************
    public Player ent
    {
        get {
            if (_ent)
            {
                // GetComponent runs on every read. This returns null when the GameObject has been
                // destroyed (Unity's bool check) or has no Player.
                return _ent.GetComponent<Player>();
            }
            return null;
        }
        set {
            // Stores the GameObject rather than the component, so ent always reads the current
            // Player on it.
            if (value)
            {
                _ent = value.gameObject;
            }
            else {
                _ent = null;
            }
        }

    }
    /// <summary>
    /// 依照index浮點數大小(從小到大)排序,index越小分數越高
    /// </summary>
    public float sortFloatValue
    {
        // Index 3 gives 0.003, so sorting ascending puts lower indexes first.
        get { return index*0.001f; }
    }
    public PlayerRecord record
    {
        get
        {
            return _record;
        }
        set
        {
            _record = value;
        }
    }
}
//遊戲結束需要重設場地
public class PlayerRecord
{
    /// <summary>
    /// 單機已經有結果,會自己動作就不再等一次,
    /// server使用來確認有沒有到齊
    /// </summary>
    public bool hasReceiveResult = false;
    /// <summary>
    /// 取消武裝之後的結果
    /// </summary>
    public RoundResult[] roundResults;
    /// <summary>
    /// 本局最後結果
    /// </summary>
    public RoundResult finalResults;
    /// <summary>
    /// 分析過了沒?
    /// </summary>
    public bool hasCollectAnalysis;
    public System.Text.StringBuilder buyRecordsSB=new System.Text.StringBuilder();
    /// <summary>
    /// 買了哪些物品
    /// </summary>
    public List<StoreGood> buyRecords = new List<StoreGood>();
    /// <summary>
    /// 偏好英雄,解析度為1
    /// </summary>
    public int preferHeroIndex = int.MinValue;
    public PlayerRecord()
    {
        // Fixed room for ten round results, each left at its default until a round fills it.
        roundResults = new RoundResult[10];
    }
}
