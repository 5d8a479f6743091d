/*
 * Attribute that only holds a field name given at construction.
 */
using System;

public class IgnoreBaseFieldAttribute : Attribute
{
    public string fieldName;

    public IgnoreBaseFieldAttribute(string fieldName)
    {
        this.fieldName = fieldName;
    }
}
