using UnityEngine;
using SWS;

public class BuffUI : UIBase {

    
    public BuffUI() {
    }

    
}
