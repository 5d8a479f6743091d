/*
 * Fades the public saturation value linearly from where it is to a target over a duration, for
 * other code to read. Game end snaps it back to 1.
 */
using UnityEngine;

/// <summary>
/// 畫面效果模組(死亡時畫面變灰)
/// </summary>
public class ViewModule : NetModuleBase {
	public float saturation = 1;//畫面飽和度 0~1

	float fromSaturation;
	float targetSaturation = 1;
	float duration;
	float timer;

	public void toSaturation(float saturation, float duration) {
		fromSaturation = this.saturation;
		targetSaturation = saturation;
		this.duration = duration;
		timer = 0;
	}

	protected override void update() {
		base.update();
		if (saturation != targetSaturation) {
			timer += Time.deltaTime;
			// From 1 to 0 over 2 s, the value is 0.75 at 0.5 s in; a duration of 0 jumps to the
			// target on the next update.
			saturation = timer >= duration ? targetSaturation : Mathf.Lerp(fromSaturation, targetSaturation, timer / duration);
		}
	}

	protected override void onGameEnd() {
		base.onGameEnd();
		saturation = targetSaturation = 1;
	}
}
