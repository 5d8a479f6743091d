/*
 * Animates a shield minion's block. start assigns onBlock to onBlockAct, which replaces any
 * earlier handler. onBlock fires t_block on each block animator that is set. In directional mode,
 * the first two child CharacterAnimAdapters serve as the main and block animators.
 */
using UnityEngine;

public class ShieldView : MinionView {
	ShieldMinion shield;
	public bool isDir = false;
	CharacterAnimAdapter mainAnim;

	public Animator commonBlockAnim;
	CharacterAnimAdapter blockAnim;


protected override void start() {
		base.start();
		shield = ap as ShieldMinion;
		shield.onBlockAct = onBlock;
		if(isDir) {
			var charArr = GetComponentsInChildren<CharacterAnimAdapter>();
			mainAnim = charArr[0];
			blockAnim = charArr[1];
		}
	}
	protected override void update() {
		if(isDir) {
			mainAnim.setDir(ap.forward);
			blockAnim.setDir(ap.forward);
			// The block animation is placed 0.2 units ahead along the facing direction.
			blockAnim.transform.localPosition = (Vector3)(ap.forward.normalized * 0.2f);
		}

	}

	private void onBlock() {
		if(blockAnim) {
			blockAnim.setTrigger("t_block");
		}
		if(commonBlockAnim) {
			commonBlockAnim.SetTrigger("t_block");
		}
	}

}
