/*
 * Animates a Lifts entity. Each frame f_value is set to time / timeMax scaled by 15; e.g. time 2
 * of timeMax 4 gives 7.5. The lift's events fire t_active on both animators and show or hide the
 * inside tip. The tip is shown at start only while the tutorial module reports underTipLimitLevel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiftsView : EntityView
{
    public Animator anim;
    public Animator bottomAnim;

    protected Lifts lifts;

    public Transform occupyValue;

    public SpriteRenderer occupyValueSprite;

    public GameObject tipInside;

    protected override void start()
    {
        base.start();

        lifts = target as Lifts;
        lifts.onTriggerAnimAct += onTriggerAnim;
        lifts.onTipOpenAct += onTipOn;
        lifts.onTipCloseAct += onTipOff;

        onTipOn();
    }

    protected override void update()
    {
        var f = lifts.time / lifts.timeMax * 15;
        anim.SetFloat("f_value", f);
    }

    public void onTipOn()
    {
        if (tipInside && myApp.tutorModule.underTipLimitLevel())
        {
            tipInside.SetActive(true);
        }
    }

    public void onTipOff()
    {
        if (tipInside)
        {
            tipInside.SetActive(false);
        }
    }

    public void onTriggerAnim()
    {
        anim.SetTrigger("t_active");
        bottomAnim.SetTrigger("t_active");
    }
}
