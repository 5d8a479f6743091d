/*
 * Base view for the Entity on the same GameObject. Each frame it toggles particle renderers when
 * visibility changes and fades visibleAlpha toward the entity's visibility. It then writes color
 * with the combined alpha to every sprite except the shadow, whose own alpha is scaled separately.
 * Subclasses fill sprites and particles through setupSprites and setupParticles and tint through
 * color. It also tracks mouse hover and click selection, and it builds a debug label from info
 * calls made inside onGUI while entity info is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Entity))]
public class EntityView : ModuleBehaviour
{
    public static int showInfoMode = 2;

    protected bool isMouseOver;

    private bool isMouseSelected;

    protected Entity target;

    protected Color color = Color.white;

    protected float alpha = 1;

    protected float visibleAlpha = 1;

    protected SpriteRenderer[] sprites;

    protected float visibleAlphaDir;

    protected float shadowAlpha = 1;

    protected float revivalAlpha = 1;

    public SpriteRenderer shadow;

    protected ParticleSystem[] particles;

    private bool prevVisible;

    protected bool isSelf;

    protected Color finalCOlor;

    /// <summary>
    /// Combined fade; e.g. alpha 0.5 with visibleAlpha 0.6 gives 0.3.
    /// </summary>
    protected float finalAlpha
    {
        get
        {
            return alpha * visibleAlpha;
        }
    }

    protected override void _awake()
    {
        base._awake();

        this.target = GetComponent<Entity>();

        findShadow();
    }

    protected override void update()
    {
        base.update();

        updateParticleVisible();
        updateVisibleAlpha();
        updateSpriteColor();
    }

    private void updateVisibleAlpha()
    {
        if (target.isVisible)
        {
            // Fades at 10 per second, so going fully between 0 and 1 takes 0.1 s.
            visibleAlphaDir = 10f;
        }
        else
        {
            visibleAlphaDir = -10f;
        }

        visibleAlpha += visibleAlphaDir * Time.deltaTime;

        // The player's own view never drops below 0.35 while hidden; other views may fade to 0.
        if (isSelf && target.isHide)
        {
            if (visibleAlpha < 0.35f)
            {
                visibleAlpha = 0.35f;
            }
        }
        else
        {
            if (visibleAlpha < 0)
            {
                visibleAlpha = 0f;
            }
        }

        if (visibleAlpha > 1)
        {
            visibleAlpha = 1;
        }
    }

    private void updateSpriteColor()
    {
        if (sprites == null)
        {
            return;
        }

        Color col = color;
        col.a = finalAlpha;

        if (shadow)
        {
            var color = shadow.color;
            // The shadow's alpha is its starting alpha, stored by findShadow, times the fade.
            color.a = (finalAlpha) * shadowAlpha;
            shadow.color = color;
        }

        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i] == shadow)
            {
                continue;
            }
            // revivalAlpha scales all four channels, RGB as well as alpha.
            sprites[i].color = col * revivalAlpha;
        }

        finalCOlor = col;
    }

    private void updateParticleVisible()
    {
        if (particles == null)
        {
            return;
        }

        // Renderers are touched only when visibility flips. prevVisible starts false, so a visible
        // entity enables them on the first frame.
        if (prevVisible != target.isVisible)
        {
            foreach (var item in particles)
            {
                item.GetComponent<Renderer>().enabled = target.isVisible;
            }

            prevVisible = target.isVisible;
        }
    }

    private void OnMouseEnter()
    {
        isMouseOver = true;
        onMouseEnter();
    }

    private void OnMouseExit()
    {
        isMouseOver = false;
        onMouseExit();
    }

    private void OnMouseDown()
    {
        isMouseSelected = !isMouseSelected;
    }

    protected virtual void onMouseEnter()
    {
    }

    protected virtual void onMouseExit()
    {
    }

    protected void setupSprites()
    {
        // Sprites already set by a subclass are kept; otherwise all child SpriteRenderers are
        // collected. Either way the shadow is then removed once from the list.
        if (sprites == null || sprites.Length == 0)
        {
            sprites = GetComponentsInChildren<SpriteRenderer>();
        }


        findShadow();
        if (shadow)
        {
            var sps = new List<SpriteRenderer>(sprites);

            for (int i = 0; i < sps.Count; i++)
            {
                if (sps[i] == shadow)
                {
                    sps.RemoveAt(i);
                    break;
                }
            }

            sprites = sps.ToArray();
        }

    }

    protected void findShadow()
    {
        if (shadow == null)
        {
            var shadowTrans = transform.FindChild("Shadow");
            if (shadowTrans)
            {
                this.shadow = shadowTrans.GetComponent<SpriteRenderer>();
            }
        }
        // Stores the shadow's own alpha, which updateSpriteColor multiplies by the fade.
        if (shadow)
        {
            shadowAlpha = shadow.color.a;
        }
    }

    protected void setupParticles()
    {
        particles = GetComponentsInChildren<ParticleSystem>();
    }

    private bool showInfo
    {
        get
        {
            return DebugModule.info.showEntInfo;
        }
    }

    private void _onGUI()
    {
        if (showInfo == false)
        {
            return;
        }

        // infoStr is rebuilt on each call. beginDraw lets info() append only while onGUI runs, so
        // calls made at other times are dropped.
        infoStr = string.Empty;
        beginDraw = true;
        this.onGUI();
        beginDraw = false;

        var sPoint = MyUtility.getScreenPoint(target.pos);

        GUI.Label(new Rect(sPoint.x, sPoint.y, 200, 200), infoStr);
    }

    private string infoStr;

    private bool beginDraw;

    protected void info(object obj)
    {
        if (beginDraw)
        {
            infoStr += obj.ToString() + "\n";
        }
    }

    protected void info(string name, object value)
    {
        if (beginDraw)
        {
            // A null value prints as empty text after the colon, e.g. "hp : ".
            string valueStr = null;
            if (value != null)
            {
                valueStr = value.ToString();
            }
            infoStr += string.Format("{0} : {1}\n", name, valueStr);
        }
    }

    protected virtual void onGUI()
    {
    }
}
