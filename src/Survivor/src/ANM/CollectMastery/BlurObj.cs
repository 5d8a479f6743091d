/*
 * Caches its SpriteRenderer in Start, then assigns blurSprite once, on the first frame it is
 * non-null.
 */
using UnityEngine;

public class BlurObj : MonoBehaviour {

	public Sprite blurSprite;
	public SpriteRenderer sr;
	bool hasSetting;

	void Start () {
		sr = gameObject.GetComponent<SpriteRenderer> ();
	}

	//有時blurSprite會遲到，所以需要一直check
	void Update () {
		if (!hasSetting && blurSprite != null) {
			sr.sprite = blurSprite;
			hasSetting = true;
		}
	}
}
