/*
 * Shows each hint only while the player is alive and its buffs report a hint for that object's
 * name. setAlpha recolours every sprite underneath, inactive ones included.
 */
using UnityEngine;

// 玩家頭上的Buff提示:子物件名稱對應BuffData.headHintName,有那個Buff才顯示
public class HeadHintControl : MonoBehaviour {
	public GameObject[] hints;

	public void checkHeadHint(Player player) {
		foreach (GameObject hint in hints) {
			hint.SetActive(!player.isDead && player.buffSub.checkBuffHintHead(hint.name));
		}
	}

	public void setAlpha(float alpha) {
		foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>(true)) {
			Color c = sr.color;
			c.a = alpha;
			sr.color = c;
		}
	}
}
