/*
 * Inspector list of UIBase panels that UIManager.findUI registers in addition to the ones it
 * finds.
 */
using UnityEngine;

public class UIParent : MonoBehaviour {
    public UIBase[] childs;
	
}
