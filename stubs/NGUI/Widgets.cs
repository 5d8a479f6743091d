// Stand-in for NGUI 2.x widgets: UIWidget, UILabel, UISprite, UITexture, UIPanel, UIAtlas, UIFont (written from the game's calls).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;

    public float alpha { get { return color.a; } set { color.a = value; } }

    // Size in local units (NGUI 2.x keeps the pixel size in localScale).
    public virtual Vector2 relativeSize { get { return new Vector2(1f, 1f); } }

    /// <summary>
    /// Does nothing here, unlike NGUI, which rounds the widget's position and scale to whole
    /// pixels.
    /// </summary>
    public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
    public string text = "";
    public UIFont font;
    public int lineWidth;

    // Glyphs are estimated half as wide as a line is high (one unit, the font size).
    public override Vector2 relativeSize
    {
        get
        {
            float w = 0f, h = 0f, s = transform.localScale.x;
            foreach (string line in (text ?? "").Split('\n'))
            {
                float lw = line.Length * 0.5f;
                int n = 1;
                if (lineWidth > 0 && s > 0f && lw * s > lineWidth)
                {
                    n = (int)Math.Ceiling(lw * s / lineWidth);
                    lw = lineWidth / s;
                }
                w = Math.Max(w, lw);
                h += n;
            }
            return new Vector2(w, h);
        }
    }
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;
    public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
    public Vector4 clipRange;
}

public class UIAtlas : MonoBehaviour
{
    public class Sprite
    {
        public string name;
        public Rect outer;
    }

    public List<Sprite> spriteList = new List<Sprite>();
    public Texture texture;

    public Sprite GetSprite(string name)
    {
        return spriteList.Find(s => s.name == name);
    }
}

public class UIFont : MonoBehaviour
{
    public UIFont replacement;
}
