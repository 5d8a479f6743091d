/*
 * Integer stepper whose left and right buttons decrement and increment fieldValue. The setter
 * clamps the value to the range, updates the label and disables a button at the matching bound.
 */
using UnityEngine;

/// <summary>
/// 控制箭頭的unity用script
/// </summary>
public class ArrowField : MonoBehaviour {

    public int defaultValue;
    public int minValue;
    public int maxValue;
    public UILabel label;
    public UIButton leftButton;
    public UIButton rightButton;

    int _fieldValue;
    public int fieldValue {
        get {
            return _fieldValue;
        }
        // With min 0 and max 5, setting 7 gives 5 and disables the right button; if minValue
        // exceeds maxValue, the minimum wins because it is checked last.
        set {
            _fieldValue = value;
            if(_fieldValue > maxValue)
                _fieldValue = maxValue;
            if(_fieldValue < minValue)
                _fieldValue = minValue;
            if(label)
                label.text = _fieldValue + string.Empty;
            refreshButton();
        }
    }

    public void setDefaultValue(int defaultValue) {
        // Also updates defaultValue, so a call made before Start survives Start's reset to the
        // default.
        fieldValue = this.defaultValue = defaultValue;
    }

    // Use this for initialization
    void Start() {
        if(leftButton)
            UIEventListener.Get(leftButton.gameObject).onClick = onButtonClick;
        if(rightButton)
            UIEventListener.Get(rightButton.gameObject).onClick = onButtonClick;

        fieldValue = defaultValue;
    }

    void onButtonClick(GameObject obj) {
        if(obj == leftButton.gameObject)
            fieldValue--;
        else if(obj == rightButton.gameObject)
            fieldValue++;
    }

    /// <summary>
    /// Each button is enabled first and then disabled at the bound, so moving away from a bound
    /// re-enables it.
    /// </summary>
    void refreshButton() {
        if(leftButton) {
            leftButton.isEnabled = true;
            if(fieldValue <= minValue)
                leftButton.isEnabled = false;
        }
        if(rightButton) {
            rightButton.isEnabled = true;
            if(fieldValue >= maxValue)
                rightButton.isEnabled = false;
        }
    }
}
