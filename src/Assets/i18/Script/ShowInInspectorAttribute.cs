/*
 * Only stores data: an inspector label and, from the second constructor, a condition made of a
 * field name, a boolean to compare with and the showWhenEqual flag, which otherwise stays true.
 */
using System;

public class ShowInInspectorAttribute : Attribute
{
    public string label;
    public string conditionField;
    public bool conditionValue;
    public bool showWhenEqual = true;

    public ShowInInspectorAttribute(string label)
    {
        this.label = label;
    }

    public ShowInInspectorAttribute(string label, string conditionField, bool conditionValue, bool showWhenEqual = true)
    {
        this.label = label;
        this.conditionField = conditionField;
        this.conditionValue = conditionValue;
        this.showWhenEqual = showWhenEqual;
    }
}
