/*
 * Drives one reusable support marker: activePoint aims the existing instance at a player and turns
 * it on, sleepPoint clears and hides it, and game end calls sleepPoint.
 */
using UnityEngine;

public class ControlSupportMain : MyPanel {
    public ControlSupportUI controlSupportPrefab;

    protected override void onGameEnd() {
        base.onGameEnd();
        sleepPoint();
    }

    public void activePoint(Player target) {
        controlSupportPrefab.gameObject.SetActive(true);
        controlSupportPrefab.target = target;
        controlSupportPrefab.enabled = true;
        controlSupportPrefab.isShow = true;
    }
    public void sleepPoint() {
		if (controlSupportPrefab) {
			controlSupportPrefab.target = null;
            controlSupportPrefab.enabled = false;
            controlSupportPrefab.isShow = false;
            controlSupportPrefab.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// Destroys the passed marker's object outright, unlike sleepPoint, which keeps it for reuse.
    /// </summary>
    public void removePoint(ControlSupportUI cp) {
        Destroy(cp.gameObject);
    }


}
