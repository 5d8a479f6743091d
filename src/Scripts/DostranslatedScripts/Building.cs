/*
 * On the server at start, registers the building with the map as an obstacle unless obsType is
 * NoObs. It also adds moveCost over moveCostRange at its rounded position. onDestroy subtracts the
 * same cost at the saved position, so the change is reversed.
 */
using UnityEngine;


/// <summary>
/// TriggerObj分出來的
/// </summary>
public class Building :TriggerObj{

   
    /// <summary>
    /// 建築物本身阻擋量:Player需要用到
    /// </summary>
    [UnityEngine.Networking.SyncVar]
    public ObsType obsType;
    public ObsType NetworkobsType { set { obsType = value; } get { return obsType; } }



    [ShowInInspector("路徑耗費值")]
    public int moveCost;
    [ShowInInspector("路徑耗費範圍")]
    public int moveCostRange;
    /// <summary>
    /// Rounded position saved at start so that onDestroy removes the cost from the same cell; pos
    /// (3.6, -1.2) gives (4, -1).
    /// </summary>
    private int moveCostPosX;
    private int moveCostPosY;

    //====================================================



	// Use this for initialization
    protected override void start() {
        base.start();
        if (this.isServer) {
            if (this.obsType != ObsType.NoObs) {
                myGame.mapModule.addBuilding(this, -1, -1, true);
            }
            if (this.moveCost!=0 && this.moveCostRange > 0) {
                this.moveCostPosX = Mathf.RoundToInt(this.pos.x);
                this.moveCostPosY = Mathf.RoundToInt(this.pos.y);
                myGame.mapModule.setMoveCost(this.moveCostPosX, this.moveCostPosY, this.moveCost, this.moveCostRange);
            }
        }
    }

    /// <summary>
    /// 宣告物件被Unity刪除後所需要執行的動作(當物件離開場景時會呼叫OnDestroy。)
    /// </summary>
    protected override void onDestroy() {
        base.onDestroy();
        if (myGame) {
            if (this.isServer && this.moveCost != 0 && this.moveCostRange > 0) {
                myGame.mapModule.setMoveCost(this.moveCostPosX, this.moveCostPosY, -this.moveCost, this.moveCostRange);
            }
        }
    }
}
