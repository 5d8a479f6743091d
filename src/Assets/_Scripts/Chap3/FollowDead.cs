/*
 * Fires the child Animator's "t_dead" trigger when the assigned AssetsPoint raises onDeadAct; it
 * subscribes in Start, so ap must be set by then.
 */
using LitJson;
using UnityEngine;

public class FollowDead : MonoBehaviour 
{
    public AssetsPoint ap;
    private Animator anim;
	// Use this for initialization
	void Start () 
    {
        this.anim = base.GetComponentInChildren<Animator>();
        this.ap.onDeadAct += this.onDead;
	}
	void onDead()
    {
        if (this.anim)
        {
            this.anim.SetTrigger("t_dead");
        }
    }
}
