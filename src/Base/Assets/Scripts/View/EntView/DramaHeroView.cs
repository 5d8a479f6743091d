/*
 * Builds a DramaHero's model only when it is summoned. The owner Player's skin index picks the
 * prefab from heroData. The prefab is spawned under this object and given a SpriteDepthController,
 * and its adapter becomes the charAnim and sprites that CreatureView drives. A t_cast trigger then
 * plays if an adapter exists.
 */
using UnityEngine;

public class DramaHeroView : CreatureView
{
    protected DramaHero dramaHero;

    protected GameObject model;

    protected override void awake()
    {
        base.awake();
    }

    protected override void start()
    {
        base.start();

        dramaHero = target as DramaHero;
        dramaHero.onSummonAct += onSummonAct;
    }

    private void setupCharacter()
    {
        int skinIndex = 0;
        Player player = dramaHero.owner as Player;
        // Without a Player owner no model is created and charAnim stays as it was.
        if (player == null)
        {
            return;
        }
        skinIndex = player.playerInfo.skinIndex;
        GameObject skinObj = dramaHero.heroData.getPrefab(skinIndex);
        if (skinObj != null)
        {
            GameObject modelObj = GameObject.Instantiate(skinObj) as GameObject;
            modelObj.transform.parent = this.transform;
            modelObj.transform.localPosition = Vector3.zero;
            modelObj.AddComponent<SpriteDepthController>();
            charAnim = modelObj.GetComponent<CharacterAnimAdapter>();
            sprites = charAnim.sprites;
            model = modelObj;
        }
    }

    private void onSummonAct()
    {
        setupCharacter();

        if (charAnim != null)
        {
            charAnim.setTrigger("t_cast");
        }
    }
}
