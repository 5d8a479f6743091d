/*
 * Each LateUpdate copies the adapter's current facing sprite onto every blur renderer. In speed
 * mode the blurs trail along positions sampled every interval seconds, newest first. Otherwise
 * they all sit on the character, scaled by biggerScales[biggerLevel].
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 角色殘影:加速時的拖影,或血量上限增加時放大的外框
/// </summary>
public class MyBlurEffect : MonoBehaviour {
	public bool isAddSpeedBlurMode;
	public SpriteRenderer[] blurs = new SpriteRenderer[0];//殘影圖,由近到遠
	public float interval = 0.05f;//記錄位置的間隔
	public float[] biggerScales = { 1.1f, 1.2f, 1.3f };

	[HideInInspector]
	public CharacterAnimAdapter caa;
	[HideInInspector]
	public int biggerLevel;

	List<Vector3> posList = new List<Vector3>();
	float timer;

	public void clear() {
		posList.Clear();
		timer = 0;
	}

	void LateUpdate() {
		if (caa == null) {
			return;
		}
		int dir = caa.getDir();
		// -1 means no facing is set yet, so there is no sprite to copy.
		if (dir < 0) {
			return;
		}
		Vector3 pos = caa.transform.position;
		timer += Time.deltaTime;
		if (timer >= interval) {
			timer = 0;
			posList.Insert(0, pos);
			// The list never holds more points than there are blurs: three blurs at 0.05 s cover
			// about the last 0.15 s.
			if (posList.Count > blurs.Length) {
				posList.RemoveAt(posList.Count - 1);
			}
		}
		// Outside speed mode, biggerLevel must be an index into biggerScales; level 1 gives 1.2.
		Vector3 scale = Vector3.one * (isAddSpeedBlurMode ? 1 : biggerScales[biggerLevel]);
		if (dir == 3) {
			scale.x = -scale.x;//往左是右邊的圖翻轉
			dir = 1;
		}
		for (int i = 0; i < blurs.Length; i++) {
			blurs[i].sprite = caa.sprites[dir].sprite;
			blurs[i].transform.position = isAddSpeedBlurMode && i < posList.Count ? posList[i] : pos;
			blurs[i].transform.localScale = scale;
		}
	}
}
