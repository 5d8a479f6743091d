/*
 * Base class for UI panels that turns show and hide requests into two pending flags, which
 * applyDelayShow settles against isShow by activating or deactivating the GameObject and calling
 * onShow or onHide. show runs the apply through invoke with zero delay, hide leaves the request
 * for the next update call, and the Now variants apply it at once. The remaining methods are
 * helpers for subclasses that work with NGUI sprites, containers, parenting and buttons.
 */
using UnityEngine;

public class UIBase : MyMonoObject {
    private bool delayShow = false;
    private bool delayHide = false;
    public bool isShow = true;
    protected virtual void onShow() { }
    protected virtual void onHide() { }
    /// <summary>
    /// Clearing delayHide here cancels a hide that is still pending, so hide followed by show
    /// before the apply leaves the panel shown.
    /// </summary>
    public void show() {
        delayShow = true;
        delayHide = false;
        invoke(applyDelayShow, 0);
    }
    public void showNow() {
        delayShow = true;
        delayHide = false;
        applyDelayShow();
    }
    public void hide() {
        delayHide = true;
        delayShow = false;
    }
    public void hideNow() {
        delayHide = true;
        delayShow = false;
        applyDelayShow();
    }
    protected override void update() {
        base.update();
        applyDelayShow();
    }
    /// <summary>
    /// A flag takes effect only when it contradicts isShow, so a show request on a shown panel does
    /// nothing, and both flags are cleared either way. Showing activates the GameObject before
    /// onShow runs, while hiding calls onHide before deactivating it.
    /// </summary>
    private void applyDelayShow() {
        if (!isShow) {
            if (delayShow) {
                isShow = true;
                setActive(true);
                onShow();
            }
        }else{
            if (delayHide) {
                isShow = false;
                onHide();
                setActive(false);
            }
        }
        delayShow = false;
        delayHide = false;
    }
    /// <summary>
    /// isShow changes only when a pending request is applied, so two calls before that both request
    /// the same direction.
    /// </summary>
    public void trigger() {
        if (isShow) {
            hide();
        }else{
            show();
        }
    }

    protected void setActive(bool b) {
        gameObject.SetActive(b);
    }
    /// <summary>
    /// The UISprite is matched by the Sprite's name. A null Sprite clears the name, and a missing
    /// UISprite only logs a warning.
    /// </summary>
    protected void setSprite(UISprite uisp, Sprite sp) {
        if (uisp) {
            if (sp) {
                uisp.spriteName = sp.name;
            }else{
                uisp.spriteName = null;
            }
        } else {
            Debug.LogWarning("UISprite is null");
        }
    }
    protected void clearContainer(GameObject obj) {
        if (obj) {
            clearContainer(obj.transform);
        }
    }
    /// <summary>
    /// Destroy removes children at the end of the frame, so childCount still counts them until
    /// then.
    /// </summary>
    protected void clearContainer(Component comp) {
        if (comp) {
            Transform transform = comp.transform;
            for (int i = transform.childCount - 1; i >= 0; i--) {
                Transform ctrans = transform.GetChild(i);
                GameObject gameObject = ctrans.gameObject;
                GameObject.Destroy(gameObject);
            }
        }
    }
    public void setParent(GameObject parent) {
        setParent(parent.transform);
    }
    /// <summary>
    /// SetParent keeps the world transform by default, which changes localScale under a scaled
    /// parent, so the saved local scale is put back.
    /// </summary>
    public void setParent(Component parent) {
        var s = transform.localScale;
        transform.SetParent(parent.transform);
        transform.localScale = s;
    }
    protected UIEventListener getEvent(GameObject obj) {
        return UIEventListener.Get(obj);
    }
    protected UIEventListener getEvent(Component comp) {
        return UIEventListener.Get(comp.gameObject);
    }
    /// <summary>
    /// Every UIButtonSound on the object is muted while the button is selected.
    /// </summary>
    protected void setButtonSelected(GameObject obj, bool isSelected) {
        UIButtonColor uibc = obj.GetComponent<UIButtonColor>();
        if (uibc) {
            uibc.setSelected(isSelected);
        }
        UIImageButton uib = obj.GetComponent<UIImageButton>();
        if (uib) {
            uib.setSelected(isSelected);
        }
        UIButtonSound[] uibsArr = obj.GetComponents<UIButtonSound>();
        for (int i = 0; i < uibsArr.Length; ++i) {
            UIButtonSound uibs = uibsArr[i];
            uibs.isMute = isSelected;
        }
    }

    /// <summary>
    /// The BoxCollider is toggled along with the visuals, so a disabled button stops receiving
    /// clicks.
    /// </summary>
    protected void setButtonEnabled(GameObject obj, bool isEnabled) {
        UIButtonColor uibc = obj.GetComponent<UIButtonColor>();
        if (uibc) {
            uibc.enabled = isEnabled;
        }
        UIImageButton uib = obj.GetComponent<UIImageButton>();
        if (uib) {
            uib.isEnabled = isEnabled;
        }
        BoxCollider bc = obj.GetComponent<BoxCollider>();
        if (bc) {
            bc.enabled = isEnabled;
        }
    }
}
