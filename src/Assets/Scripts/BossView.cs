/*
 * Shows a boss: on start it subscribes to the boss's flicker, award and exit events, and on exit
 * plays the exit animation with the shadow hidden.
 */
using UnityEngine;

public class BossView : CreatureView {
  private Boss boss;
  public BossColorVarity bossColorVarity;
  protected override void start() {
    base.start();
    boss = target as Boss;
    boss.onFlicker += onFlicker;
    charAnim = GetComponentInChildren<CharacterAnimAdapter>();
    sprites = charAnim.sprites;
    charAnim.setActTimer(boss.actTimer);
    boss.onAwardAct += onAward;
    boss.onExitAct += onExit;
  }

  /// <summary>
  /// Passes the shield state on to the colour effect; if there is no colour effect it only logs.
  /// </summary>
  public void onFlicker(bool isWork) {
    if (bossColorVarity != null) {
      bossColorVarity.isWork = isWork;
    } else {
      Debug.Log("cant find");
    }
  }

  public void onExit() {
    if (charAnim != null) {
      charAnim.setSpeed(1);
      charAnim.setBool("b_hurt", false);
      charAnim.setTrigger("t_exit");
      shadow.gameObject.SetActive(false);
    }
  }
}
