/*
 * View for an AssetsPoint. It subscribes to hurt, cure and revival events, flashes red on hurt and
 * fades out after death. It spawns floating damage or heal numbers and creates its EntityStateUI
 * bar the first time one is needed.
 */
using UnityEngine;
public class AssetsPointView : EntityView {
    #region 属性区（property）
    private float hurtEffectTimer = 0;
    private float hurtEffectTime = 0.2f;
    private float destroyFadeTimer = 0;
    protected AssetsPoint ap;
    protected EntityStateBar stateBar;

    protected Color stateColor = Color.white;

    private bool isfilterHurt = true;
    private bool isfilterExValue = true;

    private bool isfilterAllExValue = false;
    #endregion


    #region 动作区（action）
    protected override void start() {
        base.start();
        ap = target as AssetsPoint;
        ap.onHurtAct += onHurt;
        ap.onCureAct += onCure;
        ap.onRevivalAct += onRevival;
        setupSprites();
    }
    /// <summary>
    /// After death, alpha falls over half of destroyDelayTime, so a delay of 2 reaches 0 after 1.
    /// While alive, a hit tints the view (1, v, v), starting pure red and returning to white over
    /// 0.2. The bar follows finalAlpha but never drops below 0.5 for the self entity.
    /// </summary>
    protected override void update() {
        base.update();
        if (ap.isDead) {
            color = stateColor;
            if (ap.destroyDelayTime > 0) {
                destroyFadeTimer += Time.deltaTime;
                alpha = 1 - destroyFadeTimer / (ap.destroyDelayTime * 0.5f);
                if (alpha < 0) {
                    alpha = 0;
                }
            }
        } else {
            if (hurtEffectTimer > 0) {
                float v = (hurtEffectTime - hurtEffectTimer) / hurtEffectTime;
                color = new Color(1, v, v);
                hurtEffectTimer -= Time.deltaTime;
            } else {
                color = stateColor;
            }
        }
        if (stateBar != null) {
            float a = finalAlpha;
            if (isSelf && a < 0.5f) {
                a = 0.5f;
            }
            stateBar.setAlpha(a);
        }
    }

    /// <summary>
    /// While isfilterHurt is set, a non-DOT hit on a point that is not self is dropped before any
    /// flash unless the last attacker is self. Numbers appear only if showSelfHpBar is set. When
    /// the point is invisible, a DOT shows only on self; when it is visible, a DOT from another
    /// attacker skips the bar but still creates the text without isAlpha.
    /// </summary>
    private void onHurt(AttackInfo attackInfo, float beforeHp, float afterHp) {
        //---设置受击的响应
        if (isfilterHurt && !ap.isSelf) {
            if (ap.lastAttacker == null || !ap.lastAttacker.isSelf) {
                if (!attackInfo.isDOT) {
                    return;
                }
            }
        }
        if (attackInfo.skill != null && attackInfo.skill.hideDamageText && !attackInfo.isDOT) {
            return;
        }
        hurtEffectTimer = hurtEffectTime;
        float damage = beforeHp - afterHp;
        bool isShowInfo = false;
        bool isAlpha = false;
        if (ap.showSelfHpBar) { //--只有能显示血条的物体才显示伤害值
            if (!ap.isVisible) {
                if (attackInfo.isDOT) {
                    if (isSelf) {
                        isShowInfo = true;
                    }
                } else {
                    isShowInfo = true;
                }
            } else {
                isShowInfo = true;
                if (attackInfo.isDOT && ap.lastAttacker != null && !ap.lastAttacker.isSelf) {
                    isAlpha = true;
                }
            }
        }
        if (isShowInfo) {
            if (!isAlpha) {
                if (stateBar == null) {
                    stateBar = ui.getUI<EntityStateUI>().createBar(ap);
                }
                if (!isSelf) {
                    stateBar.setShowTime(1.2f);
                }
                stateBar.hpBar.setValue(afterHp, ap.hpMax);
            }
            createDamageText(Color.red, "-", damage);
        }



    }

    /// <summary>
    /// A zero change is ignored. Positive vampiric or steal heals on other points are filtered, and
    /// all of them are filtered when isfilterAllExValue is set. The number shows only when the
    /// point is visible or self: green for normal, blue for vamp, yellow for steal, white
    /// otherwise.
    /// </summary>
    private void onCure(byte type, float beforeHp, float afterHp) {
        float cureAmount = afterHp - beforeHp;
        if (cureAmount == 0) {
            return;
        }
		if (isfilterAllExValue && (type == Heal.VAMP_TYPE || type == Heal.STEAL_TYPE)) {
			return;
		}
        if (isfilterExValue && !ap.isSelf && cureAmount > 0 && (type == Heal.VAMP_TYPE || type == Heal.STEAL_TYPE)) {
            return;
        }
        if (ap.isVisible || isSelf) {
            if (stateBar == null) {
                stateBar = ui.getUI<EntityStateUI>().createBar(ap);
            }
            if (!isSelf) {
                stateBar.setShowTime(1.2f);
            }
            stateBar.hpBar.setValue(afterHp, ap.hpMax);
            Color color = Color.white;
            if (type == Heal.NORMAL_TYPE) {
                color = Color.green;
            }else if (type == Heal.VAMP_TYPE) {
                color = Color.blue;
            }else if (type == Heal.STEAL_TYPE) {
                color = Color.yellow;
            }
            if (cureAmount > 0) {
                createDamageText(color, "+", cureAmount);
            } else {
                // A negative amount is passed with no prefix sign.
                createDamageText(color, string.Empty, cureAmount);
            }
        }
    }

    /// <summary>
    /// The value is floored, so 12.7 becomes 12, and the text spawns 1.25 above the point. isAlpha
    /// sets the colour's opacity to 0.5.
    /// </summary>
    protected void createDamageText(Color color, string sign, float value, bool isAlpha = false) {
        value = Mathf.FloorToInt(value);
        Vector3 pos = (Vector3)ap.pos;
        pos.y += 1.25f;//appear space from ap.position
        DamageText damageText = GameObject.Instantiate(data.damageText) as DamageText;
        MyWorld.add(damageText);
        damageText.transform.position = pos;
        if (isAlpha) {
            damageText.setColor(new Color(color.r, color.g, color.b, 0.5f));
        } else {
            damageText.setColor(color);
        }
        damageText.setValue(sign, value);
    }

    /// <summary>
    /// The death tint is cleared and the fade timer restarted for a later death.
    /// </summary>
    private void onRevival() {
        color = Color.white;
        destroyFadeTimer = 0;
    }
    #endregion


}
