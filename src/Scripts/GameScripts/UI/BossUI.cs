/*
 * Each frame copies the rule module's boss hp and hpMax into the bar; with no boss the bar keeps
 * its last value.
 */
using UnityEngine;

public class BossUI : MyPanel {
    public ValueBar hpValueBar;
    

    protected override void update() {
        base.update();
        var boss = myGame.ruleModule.boss;
        if (boss != null) {
            hpValueBar.setValue(boss.hp, boss.hpMax);
        }
    }
}
