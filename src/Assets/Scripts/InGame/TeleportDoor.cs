/*
 * Acts as a level's exit door. On wake it enables only the door object whose array position equals
 * the rule module's level element, and its collider listener reports players who walk in. Entering
 * hides the store UI for the local player. On the server, once the listener holds at least one
 * entry per player info, the rule module is told the market phase is finished.
 */
using UnityEngine;
using UnityEngine.Networking;
using LitJson;

public class TeleportDoor : Entity
{
    [ShowInInspector("coll")]
    public ColliderListener coll;

    [ShowInInspector("門物件")]
    public GameObject[] door;

    // Use this for initialization
    protected override void awake()
    {
        base.awake();

        coll.type = typeof(Player);
        coll.onEnter = onEnter;

        //建立door物件
        for(int i=0;i<door.Length;i++)
        {
            if(i == (int)this.myGame.ruleModule.levelElement)
            {
                door[i].SetActive(true);
            }
            else
            {
                door[i].SetActive(false);
            }
        }
    }

    void onEnter(object obj)
    {
        Player _ply = obj as Player;

        //如果是本機玩家
        if (_ply.isSelf)
        {
            //強制隱藏商店UI
            this.ui.getUI<StoreUI>().hide();
        }

        //是伺服器才判斷全員傳送回調
        if (this.isServer)
        {
            // The loop only counts, so plyConut ends equal to playerInfos.Length: four infos give
            // 4.
            int plyConut = 0;
            for (int i = 0; i < this.myGame.playerInfos.Length; i++)
            {
                plyConut++;
            }

            //所有的玩家都到達
            if (this.coll.list.Count >= plyConut)
            {
                myGame.ruleModule.onMarketDone();
            }
        }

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
