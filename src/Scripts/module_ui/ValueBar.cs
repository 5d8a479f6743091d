/*
 * Progress bar that stretches the foreground sprite's x scale to fraction × width and writes
 * either a percent or a value/max label. setValueAnim stores a target that update interpolates
 * over time.
 */
using UnityEngine;

public class ValueBar : UIBase {
    float _percent;
    public UISprite background, foreground;
    public UILabel label;
    public int width;
    float tempMax;

    float fromValue;
    float toValue;
    float animTime;
    float animTimeMax;
    bool isPlaying;

    /// <summary>
    /// The last fraction is reapplied through the percent overload, so the label switches to
    /// percent text.
    /// </summary>
    public void setWidth(int w) {
        width = w;
        setValue(_percent);
    }
    public void setAlpha(float alpha) {
        if (foreground) {
            foreground.alpha = alpha;
            background.alpha = alpha;
        }
    }

    /// <summary>
    /// There is no clamping here. The label is floored, so 0.456 shows "45%".
    /// </summary>
    public void setValue(float percent) {
        if (foreground) {
            Vector3 vec = foreground.transform.localScale;
            vec.x = percent * width;
            foreground.transform.localScale = vec;
            _percent = percent;
        }
        if (label) {
            label.text = Mathf.Floor(percent * 100) + "%";
        }
    }

    /// <summary>
    /// A max of 0 gives 0, and 150 of 100 clamps to 1. NaN is caught last because comparisons with
    /// NaN are false. The label still shows the raw value floored, for example "150/100".
    /// </summary>
    public void setValue(float value, float max) {
        if (foreground) {
            Vector3 vec = foreground.transform.localScale;
            float percent = 0;
            if (max != 0) {
                percent = value / max;
            }
            if (percent < 0) {
                percent = 0;
            }
            if (percent > 1) {
                percent = 1;
            }
            if (float.IsNaN(percent)) {
                percent = 0;
            }
            _percent = percent;
            vec.x = percent * width;
            foreground.transform.localScale = vec;
        }
        if (label) {
            label.text = Mathf.Floor(value) + "/" + max;
        }
    }


    public void setValueAnim(float fromValue, float toValue, float max, float time) {
        tempMax = max;
        this.fromValue = fromValue;
        this.toValue = toValue;
        animTime = 0;
        animTimeMax = time;
        isPlaying = true;
    }

    /// <summary>
    /// f is elapsed time over duration, capped at 1. Going from 100 to 50 over 0.5, after 0.25 the
    /// value is 75. A zero duration divides to infinity and finishes on the first frame.
    /// </summary>
    protected override void update() {
        base.update();
        if (isPlaying) {
            animTime += Time.deltaTime;
            float f = animTime / animTimeMax;
            if (f >= 1) {
                f = 1;
            }
            float num = Mathf.Lerp(fromValue, toValue, f);
            float maxValue = tempMax;
            setValue(num, maxValue);
            if (f >= 1) {
                isPlaying = false;
            }
        }
    }
}
