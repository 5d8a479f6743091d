/*
 * Holds the hero data for a scripted hero. The server picks the data by index and broadcasts that
 * index, so every client looks up the same entry and then raises onSummonAct.
 */
using UnityEngine.Networking;

public class DramaHero : Creature
{
    public HeroData heroData;
    public System.Action onSummonAct;
    protected override void awake()
    {
        base.awake();
    }

    protected override void start()
    {
        base.start();
    }

    public void setHeroIndex(byte index)
    {
        heroData = data.heroDataContainer.dataArr[index];
        Rpc_setHeroIndex(index);
    }

    [ClientRpc]
    void Rpc_setHeroIndex(byte index)
    {
        // The server already set heroData in setHeroIndex, so only non-server clients look it up
        // here; every receiver still raises the action.
        if (!base.isServer)
        {
            heroData = data.heroDataContainer.dataArr[index];
            
        }
        onAction();
    }

    public void onAction()
    {
        if (onSummonAct != null)
        {
            onSummonAct();
        }
    }


}
