/*
 * Extension that returns a label's size in its parent's space: the NGUI widget bounds multiplied
 * by the label's local scale, with z left at zero.
 */
using UnityEngine;

public static class UIUtility {
    //-----二级代理
    public static Vector3 getLabelSize(this UILabel label) {
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(label.transform);
        return new Vector3() {
            x = bounds.size.x * label.transform.localScale.x,
            y = bounds.size.y * label.transform.localScale.y
        };
	}
}
