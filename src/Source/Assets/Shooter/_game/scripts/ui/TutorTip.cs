/*
 * Key-hint marker that follows a world target on screen and shows or hides through an Animator. It
 * starts inactive with its animator off, and setIsActive(true) turns both on again.
 * setIsActive(false) only fires the t_hide trigger; onEnd is what deactivates the object.
 */
using UnityEngine;

public class TutorTip: UIBase
{
    public Animator anim;

    [HideInInspector]
    public Vector3 offset;
    [HideInInspector]
    public Transform target;
    public UILabel tipText;

	protected override void start ()
	{
		base.start ();

		gameObject.SetActive(false);
        if(anim){
            anim.enabled = false;
        }

        // The label starts with the input of the entry at index 5 in the Rebindable Manager's
        // current key list; setKey can overwrite it.
        if (tipText) {
            var otherObj = MyUtility.findComponent<RebindableData>("Rebindable Manager");
            tipText.text = otherObj.GetCurrentKeys()[5].input.ToString();
        }
	}

	protected override void update ()
	{
		base.update ();

		// Projects target plus offset to screen space and rounds to whole pixels before using it
		// as the local position.
		if (target) {
			var pos = (Vector2)Camera.main.WorldToScreenPoint (target.position +offset);
			pos.x = Mathf.Round (pos.x);
			pos.y = Mathf.Round (pos.y);
			transform.localPosition = pos;
		}
	}

	public void setIsActive(bool active)
    {
        if (active)
        {
            gameObject.SetActive(true);
            if (anim)
            {
                anim.enabled = true;
            }
        }
        else if(gameObject.activeInHierarchy && anim)
        {
            anim.SetTrigger("t_hide");
        }
    }

    public void onEnd()
    {
        gameObject.SetActive(false);
    }

    public void setKey(string str) {
        if (tipText) {
            tipText.text = str;
        }
    }
}
