/*
 * Picks which transferTeleport visual to show, based on the level's teleport type. One-way
 * point-to-point levels use entry 0 for an even teleportIndex and 1 for an odd one; cycle and any
 * other type use entry 0. All entries are hidden first, then the chosen one is shown.
 */
using UnityEngine;

public class TransferTeleportView : AssetsPointView {
	public GameObject[] transferTeleport;

	protected override void start() {
		base.start();
		int n = 0;
        switch (myGame.ruleModule.levelData.teleportType) {
        case TeleportType.cycle:
			n = 0;

			break;
        case TeleportType.p2p_oneway:
            TransferTeleport ap = target as TransferTeleport;
            // E.g. index 3 selects entry 1 and index 4 selects entry 0.
            if (ap.teleportIndex % 2 == 0) {
				n = 0;
            } else {
				n = 1;
            }
                break;
        }
		for(int i = 0;i < transferTeleport.Length;i++) {
			if(transferTeleport[i] != null)
				transferTeleport[i].SetActive(false);
		}
		if(transferTeleport[n] != null) {
			transferTeleport[n].SetActive(true);
		}
	}
	protected override void onGUI() {
		base.onGUI();
		TransferTeleport tp = target as TransferTeleport;
		info("index", tp.teleportIndex);
	}
}
