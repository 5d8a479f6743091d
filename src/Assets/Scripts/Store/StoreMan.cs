/*
 * A click opens the store named by this point's mainStoreName.
 */
using UnityEngine;

// 市集的商人:點他(NGUI的OnClick)打開商店
public class StoreMan : AssetsPoint {
    void OnClick() {
        myGame.storeModule.showStore(data.mainStoreName);
    }
}
