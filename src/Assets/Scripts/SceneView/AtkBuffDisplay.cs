/*
 * Shows only the levelEffects object for the current buff level, clamped to the last one, or none
 * at all; setEffectSize stretches the object on x. Nothing changes until a setter gets a new
 * value.
 */
using UnityEngine;

// 玩家名字周圍的攻擊魂效果:依Buff段數顯示對應的效果,長度跟著名字
public class AtkBuffDisplay : MonoBehaviour {
	public GameObject[] levelEffects;//第i段的效果

	/// <summary>
	/// -1 matches no index in refresh, so every effect is hidden.
	/// </summary>
	int level = -1;//-1:沒有Buff
	bool isVisible = true;

	public void setEffectLevel(int level) {
		if (this.level != level) {
			this.level = level;
			refresh();
		}
	}

	public void setEffectSize(float size) {
		Vector3 s = transform.localScale;
		s.x = size;
		transform.localScale = s;
	}

	public void setVisible(bool visible) {
		if (isVisible != visible) {
			isVisible = visible;
			refresh();
		}
	}

	void refresh() {
		// A level past the array shows the last effect: level 5 with three effects shows index 2.
		int index = Mathf.Min(level, levelEffects.Length - 1);
		for (int i = 0; i < levelEffects.Length; i++) {
			levelEffects[i].SetActive(isVisible && i == index);
		}
	}
}
