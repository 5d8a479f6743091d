/*
 * Empty UI component with only a parameterless constructor; all behaviour comes from UIBase.
 */
using UnityEngine;

public class BuffUI : UIBase {

    
    public BuffUI() {
    }

    
}
