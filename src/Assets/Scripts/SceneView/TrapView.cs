/*
 * Plays trap animations: start subscribes to the Trap's trigger and hurt events, which fire
 * t_trigger or t_hurt on selfAnim when it is set.
 */
using UnityEngine;

public class TrapView : MinionView {
	public Animator selfAnim;
	protected Trap trap;
	protected override void start() {
		base.start();
		trap = target as Trap;
		trap.onTriggerAct += onTrigger;
		trap.onHurtAct += onHurt;

	}

	void onTrigger() {
		if(selfAnim) {
			selfAnim.SetTrigger("t_trigger");
		}
	}
	void onHurt(AttackInfo atkInfo, float beforeHp, float afterHp) {
		if(selfAnim) {
			selfAnim.SetTrigger("t_hurt");
		}
	}
}
