// Stand-in for NGUI 2.x NGUITools and NGUIMath (written from the game's calls).
using System;
using UnityEngine;

public static class NGUITools
{
    public static float soundVolume = 1f;

    /// <summary>
    /// Does nothing here; NGUI sets the widgets under t to pixel-perfect sizes.
    /// </summary>
    public static void MakePixelPerfect(Transform t) { }

    /// <summary>
    /// Plays nothing and gives null, where NGUI plays the clip and returns its AudioSource.
    /// </summary>
    public static AudioSource PlaySound(AudioClip clip, float volume = 1f) { return null; }
}

public static class NGUIMath
{
    public static Bounds CalculateRelativeWidgetBounds(Transform root)
    {
        return CalculateRelativeWidgetBounds(root, root);
    }

    // A box around the active widgets under child, in root's local space (rotation ignored).
    public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
    {
        UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
        foreach (UIWidget w in widgets)
        {
            Vector2 half = w.relativeSize * 0.5f;
            for (int i = 0; i < 2; ++i)
            {
                Vector3 p = i == 0 ? new Vector3(-half.x, -half.y, 0f) : new Vector3(half.x, half.y, 0f);
                for (Transform t = w.transform; t != null && t != root; t = t.parent)
                {
                    Vector3 s = t.localScale, o = t.localPosition;
                    p = new Vector3(p.x * s.x + o.x, p.y * s.y + o.y, p.z * s.z + o.z);
                }
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }
}
