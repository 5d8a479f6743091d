/*
 * Full-screen mask that update() lerps from sourceColor to targetColor over transTime. The fade
 * methods only set those endpoints and reset the timer. When no transition is running and
 * ctrlByAnim is set, the animated alpha field drives the image's alpha instead.
 */
using UnityEngine;

/// <summary>
/// 遮黑畫面
/// 
/// 可在指定時間內淡入、淡出或漸變到指定顏色，
/// 也可由animation控制透明度
/// </summary>
public class BlackMask : MyPanel {
    public UISprite img;
    public Animator anim;
    float time;
    float transTime;
    Color sourceColor;
    Color targetColor;
    public float alpha;
    public bool ctrlByAnim;


    public void flickerIn(Color color = default(Color)) {
        setColor(color);
        anim.SetTrigger("flickerIn");
    }

    /// <summary>
    /// 產生一個不透明啊
    /// </summary>
    /// <param name="time"></param>
    public void fadeIn(float time, Color color = default(Color)) {
        this.time = 0;
        transTime = time;
        // With the default colour, this fades from transparent black to opaque black.
        color.a = 0;
        sourceColor = color;
        color.a = 1;
        targetColor = color;
    }

    /// <summary>
    /// 讓遮黑消奪
    /// </summary>
    /// <param name="time"></param>
    public void fadeOut(float time) {
        this.time = 0;
        transTime = time;
        // Keeps the colour of the previous source and runs from opaque to transparent; depth 1000
        // draws the mask above lower-depth widgets while it fades.
        Color c = sourceColor;
        c.a = 1;
        sourceColor = c;
        c.a = 0;

        targetColor = c;
        img.depth = 1000;
    }

    public void fadeInByColor(float time, Color color = default(Color)) {
        this.time = 0;
        transTime = time;
        // The target keeps the given colour's own alpha; only the start is made transparent.
        targetColor = color;
        color.a = 0;
        sourceColor = color;
    }
    public void fadeOutByColor(float time, Color color = default(Color)) {
        this.time = 0;
        transTime = time;
        sourceColor = color;
        color.a = 0;
        targetColor = color;
    }
    public void gradual(float time, Color color) {
        this.time = 0;
        transTime = time;
        sourceColor = img.color;
        targetColor = color;
    }

    public void setColor(Color color) {
        img.color = color;
    }

    protected override void update() {
        base.update();
        // A transTime of 0 means no transition; clear() sets that state.
        if(time < transTime) {
            // With transTime 2 and time 0.5 the colour is a quarter of the way to the target; the
            // frame that reaches the end snaps exactly to targetColor.
            Color c = Color.Lerp(sourceColor, targetColor, time / transTime);
            img.color = c;
            if(time + Time.deltaTime >= transTime) {
                img.color = targetColor;
            }
            time += Time.deltaTime;
        }else if(ctrlByAnim) {
            Color c = img.color;
            c.a = alpha;
            img.color = c;
        }
    }

    /// <summary>
    /// Stops any transition and animation control and makes the mask fully transparent.
    /// </summary>
    public void clear() {
        time = 0;
        transTime = 0;
        ctrlByAnim = false;
        img.color = new Color(0, 0, 0, 0);
    }
}
