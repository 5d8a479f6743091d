/*
 * Writes tintColor, with its alpha scaled, into the renderer's material _TintColor; 0.5 times 0.5
 * gives 0.25.
 */
using UnityEngine;

// ElfFollow的粒子跟著主人變半透明(改粒子材質的_TintColor)
public class ElfParticleAlphaCtrl : MonoBehaviour, IElfColorCtrl
{
    public Color tintColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);//材質原本的_TintColor

    public void setAlpha(float alpha)
    {
        Color c = tintColor;
        c.a *= alpha;
        GetComponent<Renderer>().material.SetColor("_TintColor", c);
    }
}
