/*
 * In start, takes the child CharacterAnimAdapter as charAnim, uses its sprites and hands it the
 * jellyfish's actTimer. Revival replays t_idle and resets alpha to 1, and awards show as '+' text
 * through CreatureView.
 */
using UnityEngine;

public class JellyfishView : CreatureView
{
    private Jellyfish jellyfish;

    protected override void start()
    {
        base.start();

        this.jellyfish = target as Jellyfish;
        this.jellyfish.onRevivalAct += _onRevival;
        this.jellyfish.onAwardAct += onAward;

        setupCharacter();
    }

    private void setupCharacter()
    {
        charAnim = GetComponentInChildren<CharacterAnimAdapter>();
        sprites = charAnim.sprites;
        charAnim.setActTimer(this.jellyfish.actTimer);

        cancelInvoke(setupCharacter);
    }

    private void _onRevival()
    {
        if (this.charAnim != null)
        {
            this.charAnim.setTrigger("t_idle");
        }
        this.alpha = 1;
    }
}
