/*
 * UIBase with a label, a setLabel helper and an inspector-hidden isSelected flag.
 */
using UnityEngine;


public class OComp : UIBase
{

    public UILabel label;
    [HideInInspector]
    public bool isSelected = false;

    public void setLabel(string str)
    {
        label.text = str;
    }
}
