/*
 * Panel that, once set() supplies an altar and a player, shows the altar's progress and the
 * player's HP every frame. It also shows the hero portrait and name, and counts fragments by
 * colouring the first sprites.
 */
using UnityEngine;

public class AltarUI : MyPanel {
    public ValueBar valueBar;
    public UISprite heroImg;
    public UILabel heroName;
    public ValueBar hpValueBar;
    public UISprite[] fragSpriteArr;
    Altar altar;
    Player player;
    public Color activeColor;
    public Color inactiveColor;


    protected override void start() {
        base.start();
    }

    protected override void update() {
        base.update();
        // Before set() runs, altar is null and the bars are left untouched.
        if(altar != null) {
            valueBar.setValue(altar.ariaTime, altar.ariaTimeMax);
            hpValueBar.setValue(player.hp, player.hpMax);
        }
    }

    public void set(Altar altar, Player p) {
        this.altar = altar;
        heroImg.spriteName = p.heroData.headImg.name;
        PlayerInfo info = p.playerInfo;
        heroName.text = info.userName;
        player = p;
        // With 2 fragments and 5 sprites, sprites 0 and 1 get activeColor and the rest get
        // inactiveColor; the colouring runs only in set().
        int activeCount = player.heroFragList.Count;
        for(int i = 0; i < fragSpriteArr.Length; i++) {
            if(i < activeCount) {
                fragSpriteArr[i].color = activeColor;
            }else {
                fragSpriteArr[i].color = inactiveColor;
            }
        }
    }
}
