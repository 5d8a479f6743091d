// Stand-in for NGUI 2.x UIEventListener and UICamera (written from the game's calls; Click is for the host).
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public BoolDelegate onHover;
    public VectorDelegate onDrag;

    /// <summary>
    /// Only OnClick is forwarded, so onHover and onDrag never fire, unlike NGUI, which also
    /// forwards OnHover and OnDrag.
    /// </summary>
    void OnClick() { if (onClick != null) onClick(gameObject); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener l = go.GetComponent<UIEventListener>();
        return l != null ? l : go.AddComponent<UIEventListener>();
    }
}

public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject;
    static Camera cam;

    public static Camera currentCamera
    {
        get { return cam != null ? cam : Camera.main; }
        set { cam = value; }
    }

    // A mouse click on go as NGUI delivers it: OnPress(true), OnPress(false), OnClick. Inactive objects and
    // disabled colliders (disabled buttons) take no clicks.
    public static void Click(GameObject go)
    {
        if (!go.activeInHierarchy) return;
        BoxCollider c = go.GetComponent<BoxCollider>();
        if (c != null && !c.enabled) return;
        go.SendMessage("OnPress", true);
        go.SendMessage("OnPress", false);
        go.SendMessage("OnClick");
    }

    // A mouse drag from one object to another as NGUI delivers it: the pressed object is dragged, the mouse then
    // hovers the target, the release goes to the pressed object and the drop to the target.
    public static void Drag(GameObject from, GameObject to)
    {
        if (!from.activeInHierarchy) return;
        from.SendMessage("OnPress", true);
        from.SendMessage("OnDrag", new Vector2(1, 1));
        hoveredObject = to;
        from.SendMessage("OnPress", false);
        to.SendMessage("OnDrop", from);
        hoveredObject = null;
    }
}
