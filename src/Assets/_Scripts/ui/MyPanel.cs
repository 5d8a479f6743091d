/*
 * Base class for panels. On start it caches the UIPanel, sets alpha to 1 unless
 * dontChangePanelAlpha is set, makes the close button hide the panel, makes the active state match
 * isShow, and makes the panel draggable when dragBox is assigned. resizeList grows or shrinks an
 * array of instantiated UI children to a given length.
 */
using UnityEngine;
using System;

public class MyPanel : UIBase
{
    protected UIPanel panel;
    public GameObject closeButton;
    /// <summary>
    /// Must be set before base.start() runs to keep the panel's existing alpha.
    /// </summary>
    protected bool dontChangePanelAlpha = false;
    public BoxCollider dragBox;

    protected override void start()
    {
        base.start();
        panel = GetComponent<UIPanel>();

        if (panel && !dontChangePanelAlpha) {
            panel.alpha = 1;
        }

        if (closeButton) {
            getEvent(closeButton).onClick = onCloseClick;
        }

        if (isShow) {
            setActive(true);
        } else {
            setActive(false);
        }

        if (dragBox) {
            getEvent(gameObject).onDrag = onDrag;
        }
    }

    private void onDrag(GameObject go, Vector2 delta)
    {
        Vector3 pos = transform.localPosition;
        // The drag delta is added straight to the local position.
        pos += (Vector3)delta;
        transform.localPosition = pos;
    }

    public virtual void onCloseClick(GameObject obj)
    {
        hide();
    }

    protected void resizeList<T>(ref T[] arr, int arrLen, UnityEngine.Object prefab, GameObject container) where T : UIBase
    {
        // GameObject overload; it forwards the container's transform.
        resizeList<T>(ref arr, arrLen, prefab, container.transform);
    }

    protected void resizeList<T>(ref T[] arr, int arrLen, UnityEngine.Object prefab, Component container) where T : UIBase
    {
        // A null array counts as empty. Growing creates one prefab instance per new slot, parented
        // to the container; shrinking destroys the extra game objects before truncating: 3 to 5
        // creates indices 3 and 4, and 5 to 2 destroys indices 2 to 4. Equal lengths change
        // nothing.
        if (arr == null) {
            arr = new T[0];
        }

        int oldLen = arr.Length;

        if (oldLen < arrLen) {
            Array.Resize(ref arr, arrLen);
            for (int i = oldLen; i < arrLen; i++) {
                T obAC = GameObject.Instantiate(prefab) as T;
                obAC.setParent(container);
                arr[i] = obAC;
            }
        } else if (oldLen > arrLen) {
            for (int i = arrLen; i < oldLen; i++) {
                UnityEngine.Object.Destroy(arr[i].gameObject);
            }
            Array.Resize(ref arr, arrLen);

        }


    }
}
