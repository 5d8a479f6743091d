/*
 * Tracks which heroes the local user has bought through the Steam purchase service, and polls
 * whether the pro DLC is owned. start sizes the per-hero arrays from the hero data and, when Steam
 * works, hooks the purchase callbacks and asks for user info. Receiving that data triggers a
 * report request, and each succeeded report entry marks a hero as bought. buyHero opens a
 * transaction and remembers the hero index, which onBuySuccess marks when the callback arrives.
 * Without Steam, buyHero marks the hero at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseModule : ModuleBase {
    /// <summary>
    /// Shared hero data array. hasBuyHero and orderIDArr are created with its length, so a hero
    /// index addresses all three arrays.
    /// </summary>
    HeroData[] heroDataArr;
    public bool[] hasBuyHero;
    public string[] orderIDArr;

    /// <summary>
    /// Index from the latest buyHero call, read by onBuySuccess. Only one pending purchase is
    /// tracked, so a second buyHero before the callback replaces it.
    /// </summary>
    int tempHeroIndex;

    /// <summary>
    /// Seconds of fast pro polling left after onPurchaseDLCClick; it counts down in update.
    /// </summary>
    public float purchaseDLCRecentTimer;
    /// <summary>
    /// Accumulator used by both polling rates.
    /// </summary>
    public float checkDLCTimer;

    /// <summary>
    /// Fires only when isPro reads false at the top of update and true after the polling step.
    /// </summary>
    public System.Action onDLCPurchaseSuccess;

    protected override void start()
    {
        base.start();

        this.heroDataArr = data.heroDataContainer.dataArr;
        this.hasBuyHero = new bool[this.heroDataArr.Length];
        this.orderIDArr = new string[this.heroDataArr.Length];

        // Without Steam no callbacks are hooked, so only buyHero's offline path marks heroes.
        if (steam.isWork) {
            steam.purchase.onGetReport = this.onGetReport;
            steam.purchase.onBuySuccess = onBuySuccess;
            steam.purchase.onReceiveData += this.onReceiveData;
            steam.purchase.getUserInfo();
        }
    }

    public void onPurchaseDLCClick()
    {
        this.purchaseDLCRecentTimer = 60;
    }

    protected override void update()
    {
        base.update();

        // Once pro, polling stops entirely.
        if (!myApp.isPro) {
            // Example: after a click, checkIsPro runs every 2 seconds for 60 seconds, then every 5
            // seconds.
            if (this.purchaseDLCRecentTimer > 0) {
                this.purchaseDLCRecentTimer -= Time.deltaTime;

                this.checkDLCTimer += Time.deltaTime;
                if (this.checkDLCTimer >= 2) {
                    this.checkDLCTimer = 0;
                    steam.purchase.checkIsPro();
                }
            } else {
                this.checkDLCTimer += Time.deltaTime;
                if (this.checkDLCTimer >= 5) {
                    this.checkDLCTimer = 0;
                    steam.purchase.checkIsPro();
                }
            }

            if (myApp.isPro && this.onDLCPurchaseSuccess != null) {
                this.onDLCPurchaseSuccess();
            }
        }
    }

    /// <summary>
    /// True if any one of the four sources grants the hero.
    /// </summary>
    public bool canUseHero(int heroIndex)
    {
        return myApp.versionCheck.isFreeHero[heroIndex] ||
            myApp.purchaseModule.hasBuyHero[heroIndex] ||
            DebugModule.info.allHero ||
            myApp.isPro;
    }

    void onBuySuccess()
    {
        this.hasBuyHero[this.tempHeroIndex] = true;
        this.ui.getUI<HeroUI>().refresh();

        // Requests a fresh report 0.2 seconds later, so onGetReport fills in the order id.
        this.invoke(() => {
            this.steam.purchase.getReport();
        }, 0.2f);
    }

    void onReceiveData()
    {
        // Unsubscribes itself so the initial report is requested only once.
        this.steam.purchase.onReceiveData -= this.onReceiveData;

        this.invoke(() => {
            this.steam.purchase.getReport();
        }, 0.2f);
    }

    /// <summary>
    /// Only "Succeeded" entries count, and item ids from 1000 to 1000 plus the hero count minus 1
    /// map to hero indexes; for example, "1003" gives hero 3. int.Parse throws on a non-numeric
    /// itemid.
    /// </summary>
    void onGetReport(SteamPurchase.BuyInfo[] buyInfoArr)
    {
        for (int i = 0; i < buyInfoArr.Length; i++) {
            var buyInfo = buyInfoArr[i];
            if (buyInfo.status == "Succeeded") {
                var itemID = int.Parse(buyInfo.itemid);
                if (itemID >= 1000 && itemID < 1000 + this.heroDataArr.Length) {
                    var heroIndex = itemID - 1000;
                    this.hasBuyHero[heroIndex] = true;
                    this.orderIDArr[heroIndex] = buyInfo.orderid;

                    Debug.Log("buy hero : " + this.heroDataArr[heroIndex].hero + " : " +
                              buyInfo.orderid);
                }
            }
        }
    }

    public void buyHero(int heroIndex)
    {
        if (this.steam.isWork) {
            // Same offset onGetReport decodes: hero 3 becomes item 1003.
            var itemID = (uint)(heroIndex + 1000);
            var local = getStr(this.heroDataArr[heroIndex].hero.ToString());
            this.steam.purchase.initTxn(itemID, this.steam.purchase.currency, 100, local, "hero");
            this.tempHeroIndex = heroIndex;
        } else {
            this.tempHeroIndex = heroIndex;
            this.onBuySuccess();
        }
    }
}
