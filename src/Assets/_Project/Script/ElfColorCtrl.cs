/*
 * Sets the sprite's alpha to its alpha at Awake times the given factor, so a factor of 1 restores
 * it; a base of 0.8 with 0.5 gives 0.4.
 */
using UnityEngine;

// ElfFollow上自己控制透明度的Sprite:保留原本的alpha,再乘上主人的alpha
public class ElfColorCtrl : MonoBehaviour, IElfColorCtrl
{
    SpriteRenderer sr;
    float baseAlpha;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        baseAlpha = sr.color.a;
    }

    public void setAlpha(float alpha)
    {
        Color c = sr.color;
        c.a = baseAlpha * alpha;
        sr.color = c;
    }
}
