/*
 * View for an Altar target. start subscribes to its tip events, which switch between the inside
 * and outside tip objects or hide both. update drives the animator's "f_value".
 */
using UnityEngine;

public class AltarView : EntityView {
    public Animator anim;
    protected Altar altar;
    public Transform occupyValue;
    public SpriteRenderer occupyValueSprite;
    public GameObject tipInside;
    public GameObject tipOutside;

    private float originScaleX;

    protected override void start() {
        base.start();
        altar = target as Altar;
        altar.onTipInsideAct += onTipInside;
        altar.onTipOutsideAct += onTipOutside;
        altar.onTipCloseAllAct += onTipCloseAll;
    }
    protected override void update() {
        // Progress is scaled by 20, so ariaTime 3 of 6 gives 10.
        float value = altar.ariaTime / altar.ariaTimeMax * 20;
		anim.SetFloat ("f_value", value); 
    }

    public void onTipInside() {
        if (tipInside) {
            tipInside.SetActive(true);
        }
        if (tipOutside) {
            tipOutside.SetActive(false);
        }
    }
    public void onTipOutside() {
        if (tipInside) {
            tipInside.SetActive(false);
        }
        if (tipOutside) {
            tipOutside.SetActive(true);
        }
    }
    public void onTipCloseAll() {
        if (tipInside) {
            tipInside.SetActive(false);
        }
        if (tipOutside) {
            tipOutside.SetActive(false);
        }
    }
}
