/*
 * Sets the orthographic size so one world unit spans pixelsPerUnit times scale screen pixels. It
 * also stores a stealth overlay strength and a grayscale flag for other code to read.
 */
using UnityEngine;

// 像素對齊的攝影機:依pixelsPerUnit和縮放算正交大小;也存畫面效果(隱身覆蓋、死亡變灰)的數值
public class CamController : MonoBehaviour {
	public float pixelsPerUnit = 32;
	public float scale = 1;
	public float stealthOverlayInt;//0~1
	public bool isGrayscale;

	void Start() {
		refresh();
	}

	public void refresh() {
		// Only Start calls this here, so call it again after changing scale or screen size. At 720
		// pixels high, 32 per unit and scale 1, this gives 720 / 64 = 11.25.
		GetComponent<Camera>().orthographicSize = Screen.height / (2 * pixelsPerUnit * scale);
	}

	public void setStealthOverlayInt(float value) {
		stealthOverlayInt = value;
	}

	public void setGrayscaleEnable(bool enable) {
		isGrayscale = enable;
	}
}
