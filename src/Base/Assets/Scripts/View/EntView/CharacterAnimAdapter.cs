/*
 * Drives the child Animator and shows one sprite per facing. Left is drawn as the right sprite
 * mirrored through a negative x scale, which also carries size. repeatTrigger refires a trigger
 * from Update on a timer, and setActTime passes a summed, speed-scaled duration to the Animator's
 * actTime float. Awake must run before any Animator call.
 */
using UnityEngine;

// 角色模型的動畫介面:包住Animator和各方向的Sprite(0下 1右 2上,3左是右的圖翻轉)
public class CharacterAnimAdapter : MonoBehaviour
{
    public SpriteRenderer[] sprites;

    public float speed = 1;//動畫速度
    public float actTime;//目前動作要播多久

    Animator anim;
    ActTimer actTimer;
    /// <summary>
    /// Stays -1 until setDir gets a nonzero vector; MyBlurEffect waits for this.
    /// </summary>
    int dir = -1;
    float size = 1;

    string repeatName;
    float repeatInterval;
    int repeatTimes;
    float repeatTimer;

    void Awake()
    {
        anim = GetComponentInChildren<Animator>();
    }

    void Update()
    {
        if (repeatTimes > 0)
        {
            repeatTimer -= Time.deltaTime;
            if (repeatTimer <= 0)
            {
                repeatTimer = repeatInterval;
                repeatTimes--;
                setTrigger(repeatName);
            }
        }
    }

    public void setTrigger(string name)
    {
        anim.SetTrigger(name);
    }

    public void setBool(string name, bool value)
    {
        anim.SetBool(name, value);
    }

    //每隔interval秒設一次trigger,共times次(避免被其他狀態吃掉)
    public void repeatTrigger(string name, float interval, int times)
    {
        repeatName = name;
        repeatInterval = interval;
        repeatTimes = times;
        // The first trigger fires on the next Update, then once every interval: an interval of 0.2
        // with 3 times fires about 0, 0.2 and 0.4 s later. A new call replaces any pending
        // sequence.
        repeatTimer = 0;
    }

    public void setSpeed(float speed)
    {
        this.speed = speed;
        anim.speed = speed;
    }

    public void setActTimer(ActTimer actTimer)
    {
        this.actTimer = actTimer;
    }

    //動作的前count段時間(ActTimer會除以速度)
    public void setActTime(float[] actTimeArr, int count, bool isCast = false)
    {
        // Times {0.2, 0.3, 0.5} with count 2 sum to 0.5; an ActTimer speed of 2 makes this 0.25.
        actTime = 0;
        for (int i = 0; i < count; i++)
        {
            actTime += actTimeArr[i];
        }
        if (actTimer)
        {
            actTime /= actTimer.speed;
        }
        anim.SetFloat("actTime", actTime);
    }

    public void setDir(Vector2 v)
    {
        if (v == Vector2.zero)
        {
            return;
        }
        // Ties go vertical: (1, 1) faces up and (1, -1) faces down.
        if (Mathf.Abs(v.x) > Mathf.Abs(v.y))
        {
            dir = v.x > 0 ? 1 : 3;
        }
        else
        {
            dir = v.y > 0 ? 2 : 0;
        }
        int index = dir == 3 ? 1 : dir;
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].enabled = i == index;
        }
        refreshScale();
    }

    public int getDir()
    {
        return dir;
    }

    public void setSize(float size)
    {
        this.size = size;
        refreshScale();
    }

    void refreshScale()
    {
        transform.localScale = new Vector3(dir == 3 ? -size : size, size, 1);
    }
}
