/*
 * Shows a Ghost that follows a target hero. When the ghost gets its target, the first-skin model
 * of the target's hero is spawned as a child and supplies charAnim and sprites. Each frame the
 * tint's colour shifts from red near the target to white far away.
 */
using UnityEngine;

public class GhostView : CreatureView {

    private Ghost ghost;

    protected override void awake()
    {
        base.awake();
        this.ghost = this.target as Ghost;

        ghost.onSetTarget = onSetTarget;
    }

    protected override void start()
    {
        base.start();

        if (this.charAnim != null)
        {
            this.sprites = this.charAnim.sprites;
        }
    }

    private void onSetTarget()
    {
        GameObject model = GameObject.Instantiate(ghost.target.heroData.getPrefab(0)) as GameObject;
        model.transform.parent = this.transform;
        model.transform.localPosition = Vector3.zero;
        model.AddComponent<SpriteDepthController>();
        this.charAnim = model.GetComponent<CharacterAnimAdapter>();
        if (this.charAnim != null)
        {
            this.sprites = this.charAnim.sprites;
        }
    }

    protected override void update()
    {
        base.update();

        if (this.sprites == null && this.charAnim != null)
        {
            this.sprites = this.charAnim.sprites;
        }

        Color a = new Color(1, 1, 1, 0);

        Color b = new Color(1, 0, 0, 0.8f);

        if (ghost.target)
        {
            var d = distance(ghost, ghost.target);

            // InverseLerp clamps to 0..1. A distance of 1.5 or less gives t 0 (red), and 12 or
            // more gives 1 (white). E.g. 6.75 gives 0.5, so RGB is (1, 0.5, 0.5). Outside ghost
            // time, or with a dead target, t is 1.
            var t = Mathf.InverseLerp(1.5f, 12f, d);

            if (t < 0)
            {
                t = 0f;
            }

            if (!ghost.isGostTime)
            {
                t = 1;
            }

            if (ghost.target.isDead)
            {
                t = 1;
            }

            Color c = a * t + b * (1 - t);

            this.color = c;
        }
    }
}
