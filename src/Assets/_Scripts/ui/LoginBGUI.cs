/*
 * Animates the login background. gradual() moves the colour of all background sprites, openDoor
 * starts a shake of the background container, and showFinalBG shows or hides a final texture.
 * update first advances the colour lerp, then runs one shake step. The shake step writes a
 * position rounded to whole units into backgroundContainer.localPosition every frame.
 */
using UnityEngine;

public class LoginBGUI : MyPanel
{

    public UISpriteAnimation doorAnim;
    public UIWidget[] backgroundSprites;
    public UITexture finalBG;
    public Animator titleAnim;
    public Color nightColor = new Color(0.59f, 0.56f, 0.84f);
    public Color blackColor = new Color(0.21f, 0.2f, 0.29f);
    public Transform backgroundContainer;

    private Color _backgroundColor;
    private Vector2 tempPos;

    private bool isShake;
    private float shakeFreq;
    private float shakeFreqMax;
    private float shakeCount;
    private float shakeLevel;
    private float shakePower;
    private float shakeAngle;
    private Vector2 tempShakePos;
    private float shakeDuration;
    private float shakeDecreasing;

    private float time;
    private float transTime;
    private Color sourceColor;
    private Color targetColor;

    /// <summary>
    /// Colour only reaches the sprites through this setter, which copies the value to every entry
    /// of backgroundSprites.
    /// </summary>
    private Color backgroundColor
    {
        get { return _backgroundColor; }
        set
        {
            _backgroundColor = value;
            for (int i = 0; i < backgroundSprites.Length; i++) {
                backgroundSprites[i].color = _backgroundColor;
            }
        }
    }

    protected override void start()
    {
        base.start();

        backgroundColor = nightColor;
        showFinalBG(false);
    }

    protected override void update()
    {
        base.update();

        // The lerp fraction is time / transTime. On the frame that would reach or pass transTime
        // the exact target colour is used, for example transTime 1, time 0.99 and deltaTime 0.02.
        // With transTime 0 the block never runs, because 0 < 0 is false.
        if (time < transTime) {
            Color value = Color.Lerp(sourceColor, targetColor, time / transTime);
            if (time + Time.deltaTime >= transTime) {
                value = targetColor;
            }
            backgroundColor = value;
            time += Time.deltaTime;
        }

        imageShakeUpdata();
    }

    public void openDoor()
    {
        shake(2.0f, 60.0f, 0.0125f);
        doorAnim.enabled = true;
        doorAnim.Reset();
    }

    public void titleFadeIn()
    {
        gradual(1.0f, nightColor);
    }

    public void titleFadeOut()
    {
        gradual(1.0f, blackColor);
    }

    /// <summary>
    /// The parameter shadows the field, hence this.time. The transition starts from the current
    /// colour, so a new call can take over partway through another.
    /// </summary>
    public void gradual(float time, Color color)
    {
        this.time = 0.0f;

        transTime = time;
        sourceColor = backgroundColor;
        targetColor = color;
    }

    /// <summary>
    /// shakeCount starts at freq, so the first update picks an offset at once. shakeDecreasing
    /// makes power fall to zero over about the duration: power 60 over 2 seconds drops by 30 per
    /// second. shakeFreqMax caps the growing jump interval at twice its start.
    /// </summary>
    private void shake(float duration, float power, float freq)
    {
        isShake = true;
        shakeCount = freq;
        shakeFreq = freq;
        shakeFreqMax = freq * 2.0f;
        shakePower = power;
        shakeDuration = duration;
        shakeAngle = Random.Range(0, 360);
        shakeDecreasing = power / duration;
    }

    /// <summary>
    /// Each time shakeCount reaches shakeFreq, a new offset is taken along shakeAngle with length
    /// shakePower / 15 (60 / 15 = 4 units at the start). The angle then turns about 180 degrees,
    /// plus or minus up to 45, so the offsets alternate sides. shakeFreq grows in proportion to
    /// itself up to its cap, so the jumps slow down.
    /// </summary>
    private void imageShakeUpdata()
    {
        Vector2 shakePos = Vector2.zero;
        Vector2 originalPos = Vector2.zero;

        if (isShake) {
            shakeCount += Time.deltaTime;
            if (shakeCount >= shakeFreq) {
                Vector2 v = MyUtility.angleToV2(shakeAngle);
                v = v.normalized;
                v = v * (shakePower / 15);

                shakePos = originalPos;
                shakeAngle = (shakeAngle + 180 + Random.Range(-45, 45)) % 360;
                tempShakePos = shakePos + v;
                shakeCount = 0;
            }

            shakePos = tempShakePos;
            if (shakePower > 0) {
                shakePower -= Time.deltaTime * shakeDecreasing;
                shakeFreq += Time.deltaTime * shakeFreq;
                if (shakeFreq > shakeFreqMax) {
                    shakeFreq = shakeFreqMax;
                }

                shakeDuration -= Time.deltaTime;
                if (shakeDuration < 0) {
                    isShake = false;
                }
            } else {
                isShake = false;
            }
        } else {
            shakePos = originalPos;
        }

        float d = 0.0f;

        if (isShake) {
            // Speed is the distance to the target offset times the current power, and any speed
            // below 3 becomes 1 unit per second. tempPos only moves while shaking, and the result
            // is rounded to whole units before it is applied.
            d = (shakePos - tempPos).magnitude * shakePower;

            if (d < 3) {
                d = 1;
            }

            tempPos = Vector2.MoveTowards(tempPos, shakePos, d * Time.deltaTime);
        }

        Vector3 v3 = new Vector3();

        v3.x = Mathf.Round(tempPos.x);
        v3.y = Mathf.Round(tempPos.y);

        backgroundContainer.localPosition = v3;
    }

    public void showFinalBG(bool b)
    {
        // Either a grey, fully opaque tint or fully transparent black.
        finalBG.color = b ? new Color(0.7f, 0.7f, 0.7f, 1) : new Color(0f, 0f, 0f, 0f);
    }
}
