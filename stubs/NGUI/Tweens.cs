// Stand-in for NGUI 2.x UITweener, TweenAlpha, TweenColor, TweenPosition, TweenScale (written from the game's calls).
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public delegate void OnFinished(UITweener tween);

    public Method method;
    public float duration = 1f, delay;
    public OnFinished onFinished;
    float time;

    void Update()
    {
        time += Time.unscaledDeltaTime; // NGUI tweens ignore timeScale by default
        if (time < delay) return;
        // With zero duration, the end value waits for the first Update, which also calls
        // onFinished. NGUI's Begin methods sample it at once and disable the tween without a
        // callback.
        float x = duration > 0f ? (time - delay) / duration : 1f;
        if (x >= 1f)
        {
            Sample(1f);
            // Every tween plays once and stops, because NGUI's Loop and PingPong styles are absent
            // here.
            enabled = false;
            if (onFinished != null) onFinished(this);
            return;
        }
        Sample(x);
    }

    void Sample(float f)
    {
        const float pi = (float)Math.PI;
        if (method == Method.EaseIn) f = 1f - (float)Math.Sin(0.5f * pi * (1f - f));
        else if (method == Method.EaseOut) f = (float)Math.Sin(0.5f * pi * f);
        else if (method == Method.EaseInOut) f -= (float)Math.Sin(2f * pi * f) / (2f * pi);
        OnUpdate(f);
    }

    protected abstract void OnUpdate(float f);

    // Adds or reuses the tween on go and restarts it (once, no callback), as NGUI does.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.time = 0f;
        comp.duration = duration;
        comp.onFinished = null;
        comp.enabled = true;
        return comp;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;

    float value
    {
        get
        {
            UIPanel p = GetComponent<UIPanel>();
            if (p != null) return p.alpha;
            UIWidget w = GetComponentInChildren<UIWidget>();
            return w != null ? w.alpha : 1f;
        }
        set
        {
            UIPanel p = GetComponent<UIPanel>();
            if (p != null) { p.alpha = value; return; }
            UIWidget w = GetComponentInChildren<UIWidget>();
            if (w != null) w.alpha = value;
        }
    }

    protected override void OnUpdate(float f) { value = from + (to - from) * f; }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha c = Begin<TweenAlpha>(go, duration);
        c.from = c.value;
        c.to = alpha;
        return c;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;

    /// <summary>
    /// Only a UIWidget is tinted. NGUI's TweenColor also tints a light or a renderer's material
    /// when there is no widget.
    /// </summary>
    protected override void OnUpdate(float f)
    {
        UIWidget w = GetComponentInChildren<UIWidget>();
        if (w != null) w.color = Color.Lerp(from, to, f);
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor c = Begin<TweenColor>(go, duration);
        UIWidget w = go.GetComponentInChildren<UIWidget>();
        c.from = w != null ? w.color : Color.white;
        c.to = color;
        return c;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void OnUpdate(float f) { transform.localPosition = from + (to - from) * f; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition c = Begin<TweenPosition>(go, duration);
        c.from = go.transform.localPosition;
        c.to = pos;
        return c;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    protected override void OnUpdate(float f) { transform.localScale = from + (to - from) * f; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale c = Begin<TweenScale>(go, duration);
        c.from = go.transform.localScale;
        c.to = scale;
        return c;
    }
}
