/*
 * Shows a hurt overlay. onHurt sets the panel alpha from the damage, and update fades it toward
 * zero at fadeSpeed per second.
 */
using UnityEngine;
using UnityEngine.Events;

public class HurtScreenHint : MyPanel
{
    public float fadeSpeed;
    public float maxHurtValue = 10f;
    private float alpha;

    protected override void update()
    {
        base.update();
        if (this.alpha > 0f)
        {
            this.alpha -= this.fadeSpeed * Time.deltaTime;
            if (this.alpha < 0f)
            {
                this.alpha = 0f;
            }
        }
        base.panel.alpha = this.alpha;
    }

    public void onHurt(float damage)
    {
        // Damage 4 with maxHurtValue 10 gives 0.4, while damage 25 gives 2.5 and is clamped to 1
        // below.
        this.alpha = damage / this.maxHurtValue;
        if (this.alpha > 1f)
        {
            this.alpha = 1f;
        }
    }
}
