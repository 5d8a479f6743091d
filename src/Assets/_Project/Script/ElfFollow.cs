/*
 * Keeps a companion sprite attached to a target entity, in a mode chosen each frame by type. It
 * can be a floating elf that eases toward an offset beside the target, a marker pinned to its
 * feet, or one over its body that can switch offsets by facing. Awake sorts renderers so setAlpha
 * can fade plain sprites directly and hand the rest to their color controls. Set target before
 * Start when isRotate is on, because Start reads its rotation.
 */
using UnityEngine;
using System.Collections.Generic;


public class ElfFollow : MonoBehaviour {
    public float speed = 6.0f;
    public Vector2 adjustPos = new Vector2(0.75f, 1.25f);
    public Vector2 adjustPos_back = new Vector2(0f, 0f);
    public Vector2 adjustPos_sideR = new Vector2(0f, 0f);
    public Vector2 adjustPos_sideL = new Vector2(0f, 0f);
    public bool isRotate;
    public bool isDir;
    public BuffEffectHint type;
    [HideInInspector]
    public Entity target;
    [HideInInspector]
    public string buffName;
    IElfColorCtrl[] elfColorArr;
    SpriteRenderer[] spriteArr;
    Vector2 tempPos;
    [HideInInspector]
    public float minSpeed;
    Vector2 randomPos;
    int forwardDir;
    float changefreq = 5;
    float count;
    float playerAlpha = 1;
    Animator anim;

    private static readonly Vector2 BODY_ADJUST_POS = new Vector2(0, 0.5f);
    void Awake() {
        anim = GetComponent<Animator>();
        // Inactive children are included so hidden parts fade too. Sprites with an ElfColorCtrl
        // are faded through that control instead of by direct color writes.
        SpriteRenderer[] checkArr = GetComponentsInChildren<SpriteRenderer>(true);
        ParticleSystem[] psArr = GetComponentsInChildren<ParticleSystem>(true);
        List<SpriteRenderer> spriteList = new List<SpriteRenderer>();
        List<IElfColorCtrl> elfColorList = new List<IElfColorCtrl>();
        for (int i = 0; i < checkArr.Length; i++) {
            SpriteRenderer item = checkArr[i];
            ElfColorCtrl elfColor = item.GetComponent<ElfColorCtrl>();
            if (elfColor) {
                elfColorList.Add(elfColor);
            }
            else {
                spriteList.Add(item);
            }
        }

        for (int i = 0; i < psArr.Length; i++) {
            ParticleSystem item = psArr[i];
            ElfParticleAlphaCtrl elfC = item.GetComponent<ElfParticleAlphaCtrl>();
            if (elfC) {
                elfColorList.Add(elfC);
            }
            else {
                // A particle system without an alpha control is only reported here and is then
                // left out of fading.
                Debug.LogWarning(string.Format("ElfFollow:{0}的Particle沒有加ElfParticleAlphaCtrl", gameObject), item.gameObject);
            }
        }

        spriteArr = spriteList.ToArray();
        elfColorArr = elfColorList.ToArray();
    }

    void Start() {


        if (isRotate) {
            transform.rotation = target.transform.rotation;
        }
    }

    void Update() {
        switch(type){
            case BuffEffectHint.ElfFollow:
                follow();
                break;
            case BuffEffectHint.FootHint:
                footHintFollow();
                break;
            case BuffEffectHint.BodyHint:
                bodyHintFollow();
                break;
        }

            
                
        
    }

    void follow() {
        if (target) {
            count += Time.deltaTime;
            // The jitter offset changes every 2.5 to 5 seconds, because count restarts at a random
            // value between 0 and half of changefreq.
            if (count > changefreq) {
                count = UnityEngine.Random.Range(0, changefreq / 2);
                randomPos = new Vector2(UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(-0.3f, 0.3f));
            }


            float angle = MyUtility.v2ToAngle(target.forward);
            // Facing decides which side the elf floats on: this angle range keeps the x offset as
            // is, and every other angle negates it.
            if (angle > 0 && angle < 180) {
              forwardDir = 1;
            }
            else {
              forwardDir = -1;
            }
            Vector2 adjustPos_temp = new Vector2(adjustPos.x * forwardDir, adjustPos.y);
            Vector2 targetPos = target.pos + (Vector2)adjustPos_temp + randomPos;
            Vector2 dir = targetPos - tempPos;
            // Speed grows with the remaining gap, so the elf rushes when far away and settles as
            // it closes in. A 2 unit gap at speed 6 gives 12 units per second, and minSpeed keeps
            // the last stretch from slowing to a crawl.
            float tempSpeed = dir.magnitude * speed;
            if (tempSpeed < minSpeed) {
                tempSpeed = minSpeed;
            }
            // tempPos starts at zero, so unless jumpToTarget has run, the elf first travels in
            // from the world origin.
            tempPos = Vector2.MoveTowards(tempPos, targetPos, tempSpeed * Time.deltaTime);
            transform.position = tempPos;
        }
    }

    void footHintFollow() {
        if(target) {
            transform.position = target.pos;
        }
    }

    void bodyHintFollow() {
        if (target) {
            transform.position = target.pos + BODY_ADJUST_POS + adjustPos;
            if(isDir) {
                Creature cre = target as Creature;
                float angle = MyUtility.v2ToAngle(cre.forward);
                
                // Angles below 45 or above 315 use the back offset, 45 to 135 the right side, 135
                // to 225 the default offset, and the rest the left side. For example, an angle of
                // 90 picks adjustPos_sideR.
                if (angle < 45 || angle > 315) {
                    transform.position = target.pos + BODY_ADJUST_POS + adjustPos_back;
                }else if(angle < 135) {
                    transform.position = target.pos + BODY_ADJUST_POS + adjustPos_sideR;
                }else if(angle < 225) {
                    transform.position = target.pos + BODY_ADJUST_POS + adjustPos;
                } else {
                    transform.position = target.pos + BODY_ADJUST_POS + adjustPos_sideL;
                }

            }
        }
    }

    /// <summary>
    /// Turns the animator's active flag off and sets it back after time seconds. A later call
    /// cancels the pending restart, so only the newest delay counts. restart is found by name, so
    /// renaming it breaks this.
    /// </summary>
    public void reset(float time) {

        anim.SetBool("active", false);
        CancelInvoke("restart");
        Invoke("restart", time);
    }

    public void restart() {
        anim.SetBool("active", true);
      
    }

    //處理自己的定黏防隱尻半透明
    public void setAlpha(float alpha) {
        // Skips the work when the alpha is unchanged; the value is stored so LateUpdate can keep
        // applying it.
        if (playerAlpha != alpha) {
            foreach (SpriteRenderer sr in spriteArr) {
                Color c = sr.color;
                c.a = alpha;
                sr.color = c;
            }
            foreach (IElfColorCtrl item in elfColorArr) {
                item.setAlpha(alpha);
            }

            playerAlpha = alpha;
        }
    }


    void LateUpdate() {
        // Runs after animations are applied, so the stored alpha overrides any alpha an animation
        // wrote to the plain sprites this frame.
        foreach (SpriteRenderer sr in spriteArr) {
            Color c = sr.color;
            c.a = playerAlpha;
            sr.color = c;
        }
    }


    /// <summary>
    /// Snaps straight to the follow spot and syncs tempPos, so follow carries on from there instead
    /// of easing in from the old position.
    /// </summary>
    public void jumpToTarget() {
        if (target) {
            float angle = MyUtility.v2ToAngle(target.forward);
            if (angle > 0 && angle < 180) {
                forwardDir = 1;
            }
            else {
                forwardDir = -1;
            }
            Vector2 adjustPos_temp = new Vector2(adjustPos.x * forwardDir, adjustPos.y);
            Vector2 targetPos = target.pos + (Vector2)adjustPos_temp + randomPos;
            transform.position = tempPos = targetPos;
        }
    }

}
