/*
 * Shows a key name in keyLabel and turns it red through setIsRepeat(true), white otherwise. When
 * its button is clicked, it passes itself to onClick.
 */
using UnityEngine;
using System;

public class OCKeySet : OComp
{

    public int index;
    public UILabel keyLabel;

    public GameObject button;

    public Action<OCKeySet> onClick;

    protected override void start()
    {
        base.start();
        getEvent(button).onClick = _onClick;
    }

    public void  setKey(string keyName)
    {
        this.keyLabel.text = keyName;
    }

    private void _onClick(GameObject obj)
    {
        if (onClick != null)
            onClick(this);    
    }

    public void setIsRepeat(bool b)
    {
        keyLabel.color = b ? Color.red : Color.white;
    }

}
