// Stand-in for NGUI 2.x controls and layout: UIButtonColor, UIButton, UIImageButton, UIButtonSound, UIInput, UIPopupList, UISlider, UIScrollBar, UITextList, UISpriteAnimation, UIGrid, UITable (written from the game's calls).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public bool selected;

    public void setSelected(bool isSelected) { selected = isSelected; }
}

public class UIButton : UIButtonColor
{
    bool on = true;

    // Like NGUI: enabling a button switches its collider, so UICamera.Click skips it.
    public bool isEnabled
    {
        get { return on; }
        set { on = value; BoxCollider c = GetComponent<BoxCollider>(); if (c != null) c.enabled = value; }
    }
}

public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite, pressedSprite, disabledSprite;
    bool on = true;

    public bool isEnabled
    {
        get { return on; }
        set
        {
            on = value;
            BoxCollider c = GetComponent<BoxCollider>();
            if (c != null) c.enabled = value;
            if (target != null) target.spriteName = value ? normalSprite : disabledSprite;
        }
    }

    public void setSelected(bool isSelected)
    {
        if (target != null) target.spriteName = isSelected ? pressedSprite : normalSprite;
    }
}

public class UIButtonSound : MonoBehaviour
{
    public bool isMute;
}

public class UIInput : MonoBehaviour
{
    public string text = "", defaultText = "";
    public bool selected;
}

public class UIPopupList : MonoBehaviour
{
    public delegate void OnSelectionChange(string item);

    public List<string> items = new List<string>();
    public OnSelectionChange onSelectionChange;
    public UILabel textLabel;
    string sel;

    public string selection
    {
        get { return sel; }
        set
        {
            if (sel == value) return;
            sel = value;
            if (textLabel != null) textLabel.text = value;
            if (onSelectionChange != null) onSelectionChange(value);
        }
    }
}

public class UISlider : MonoBehaviour
{
    public delegate void OnValueChange(float val);

    public OnValueChange onValueChange;
    float val = 1f;

    public float sliderValue
    {
        get { return val; }
        set
        {
            value = value < 0f ? 0f : value > 1f ? 1f : value;
            if (val != value) { val = value; if (onValueChange != null) onValueChange(value); }
        }
    }
}

public class UIScrollBar : MonoBehaviour
{
    public float scrollValue;
}

public class UITextList : MonoBehaviour
{
    public UILabel textLabel;
    public List<string> lines = new List<string>();

    public void Add(string text) { lines.Add(text); show(); }

    public void Clear() { lines.Clear(); show(); }

    // As NGUI's does, the list writes its lines into its label (its own or a child's when none is set).
    void show()
    {
        if (textLabel == null) textLabel = GetComponentInChildren<UILabel>();
        if (textLabel != null) textLabel.text = string.Join("\n", lines);
    }
}

public class UISpriteAnimation : MonoBehaviour
{
    public string namePrefix = "";

    /// <summary>
    /// Empty in this stub, whereas NGUI's Reset restarts the animation from its first frame.
    /// </summary>
    public void Reset() { }
}

public class UIGrid : MonoBehaviour
{
    public int maxPerLine;
    public float cellWidth = 200f, cellHeight = 200f;
    public bool repositionNow;

    void Start() { Reposition(); }

    void Update()
    {
        if (repositionNow) { repositionNow = false; Reposition(); }
    }

    // Lays the active children out in rows of maxPerLine cells.
    public void Reposition()
    {
        int x = 0, y = 0;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf) continue;
            float z = t.localPosition.z;
            t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
    }
}

public class UITable : MonoBehaviour
{
    /// <summary>
    /// A plain flag in this stub that nothing reads, whereas NGUI's UITable repositions its
    /// children on the next update when it is set.
    /// </summary>
    public bool repositionNow;
}
