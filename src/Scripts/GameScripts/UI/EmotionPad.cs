/*
 * Emotion bubble that tracks a player on screen and destroys itself one second after setEmotion.
 */
using UnityEngine;

public class EmotionPad : UIBase
{
    [HideInInspector]
    public Player target;
    public Animator anim;
    public UISprite image;
    public Vector2 adjustPos;
    bool fadeOut = false;
    float alpha = 0;

    protected override void update() {
		base.update();
        if (target != null) {
            transform.localPosition = Camera.main.WorldToScreenPoint(target.pos + adjustPos);
        }
        if(image == null) {
            return;
        }
        if(fadeOut) {
            // Fading lowers alpha by 5 per second, so a fully opaque image disappears in 0.2 s;
            // destruction still follows the one second timer.
            image.alpha -= UnityEngine.Time.deltaTime * 5;
        }
    }

    public void setEmotion(int select) {
        image.spriteName = data.emotionName[select];
        invoke(destroy, 1);
    }
    public void stopEmotion() {
        fadeOut = true;
    }
    void destroy() {
        Destroy(gameObject);
    }
}
