/*
 * Fills one ability row: it uses the ability's sprite asset if present and otherwise its sprite
 * name, shows the skill frame only for skills, and localises the description.
 */
using UnityEngine;

public class HeroAbilitySlot : UIBase {

    public UISprite img;
    public UISprite skillFrame;
    public UILabel describe;

    public void set(HeroAbilityData data)
    {
        if (data.img != null)
        {
            this.setSprite(this.img, data.img);
        }
        else
        {
            this.img.spriteName = data.imgName;
        }
        this.skillFrame.enabled = data.isSkill;
        this.describe.text = this.getStr(data.describe);
    }
}
