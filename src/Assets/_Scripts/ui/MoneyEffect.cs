/*
 * A coin sprite that flies to targetPos. A starting push in one direction decays while a pull
 * toward the target keeps growing, and the sprite loops through animSpriteName. Once it is within
 * 10 units of the target it sets isDead and stops updating, so the owner can collect it.
 */
using UnityEngine;

public class MoneyEffect : UIBase
{
    [HideInInspector] public Vector2 targetPos;
    private Vector2 dir;
    private Vector2 virDir;
    private float addSpeed;
    [HideInInspector] public int moneyValue = 0;
    public UISprite sprite;
    public float animRate;
    public string[] animSpriteName;
    public Vector2 initDir;

    private float time;

    public bool isDead;

    private float influence = 500;

    protected override void start()
    {
        // A zero initDir gives a random direction from MyUtility. Otherwise initDir is turned by a
        // random angle between -180 and 180 degrees and normalized.
        if (initDir == default(Vector2)) {
            virDir = MyUtility.getRandomVector2(0.5f, false);
        } else {
            float rotate = MyUtility.random(-180f, 180f);
            initDir = Quaternion.Euler(0, 0, rotate) * initDir;
            virDir = initDir.normalized;
        }

        // The push starts at 500 to 900 units per second and drops by 1200 per second, so it lasts
        // under a second (900 / 1200 = 0.75 s).
        influence = (float)MyUtility.random(500, 900);
        sprite.depth = 10;
    }

    protected override void update()
    {
        if (isDead) {
            return;
        }

        Vector2 cPos = transform.localPosition;
        if (influence > 0) {
            cPos += virDir * Time.deltaTime * influence;
            influence -= Time.deltaTime * 150 * 8;
        }


        // The pull speeds up by 750 units per second every second and is applied along the
        // direction from the current position to the target.
        addSpeed += Time.deltaTime * (150 * 5);

        Vector2 pos = transform.localPosition;
        dir = targetPos - pos;
        cPos += (dir.normalized * Time.deltaTime * addSpeed);

        transform.localPosition = cPos;

        updateAnim();

        if (distance(cPos, targetPos, DisCompare.Less, 10.0f)) {
            isDead = true;
        }
    }

    private void updateAnim()
    {
        if (animSpriteName != null) {
            time += Time.deltaTime;
            // Frame index is floor(time / animRate) modulo the number of names: with animRate 0.1,
            // time 0.35 and 4 names, it is 3.
            int index = Mathf.FloorToInt(time / animRate) % animSpriteName.Length;
            sprite.spriteName = animSpriteName[index];
        }
    }
}
