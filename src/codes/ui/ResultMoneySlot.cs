/*
 * Result row that counts its number up to targetValue after an optional delay. Its texts stay
 * fully transparent until the delay passes. A negative delay shows the final number and colour at
 * once and stops update.
 */
using UnityEngine;

public class ResultMoneySlot : UIBase
{
    public UILabel value;
    public UILabel des;
    public UILabel sign;

    public Color color
    {
        set
        {
            this.value.color = value;
            this.des.color = value;
            this.sign.color = value;
        }
    }

    private float delayTime;
    private int targetValue;
    private float time;
    private int tempValue;

    public Color targetColor;

    public void set(int value, string des, string sign, float delayTime = -1)
    {
        this.targetValue = value;
        this.des.text = des;
        this.sign.text = sign;
        this.delayTime = delayTime;
        time = 0;
        color = new Color(0, 0, 0, 0);

        if (delayTime < 0)
        {
            this.value.text = targetValue + string.Empty;
            // A time of -1 marks the count as finished, so update returns early.
            time = -1;
            color = targetColor;
        }
    }

    protected override void update()
    {
        base.update();
        if (time < 0)
            return;

        time += Time.deltaTime;

        if (time >= delayTime)
        {

            color = targetColor;
            value.text = tempValue + string.Empty;

            // Each step is the target times frame time divided by 0.8, rounded up, so the count
            // takes about 0.8 s: a target of 100 with 0.016 s frames adds 2 per frame. The text
            // shows the value from before this step.
            tempValue += Mathf.CeilToInt(targetValue * Time.deltaTime / 0.8f * 1);
            // Overshoot is clamped to the target, which is then shown and ends the count.
            if (tempValue > targetValue)
            {
                tempValue = targetValue;
                value.text = tempValue + string.Empty;
                time = -1;
            }
        }
    }

}
