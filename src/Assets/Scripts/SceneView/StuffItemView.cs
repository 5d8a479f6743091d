/*
 * Shows a dropped item and makes it bounce. setup keeps running from update until item info
 * exists; it then picks the sprites one time, scales the shadow and seeds a random bounce. update
 * animates the bounce on refTrans's local height and greys out items that cannot be picked or are
 * meant for other heroes. Each ground hit damps the bounce, and stopping early once the world
 * position stops moving.
 */
using UnityEngine;
using System;

public class StuffItemView : EntityView {
	public SpriteRenderer mainSprite;

	protected StuffItem item;
	Transform refTrans;


	float force = 0;
	float gravity = 0;
	bool isBounce = false;
	protected override void start() {
		base.start();
		item = target as StuffItem;
	}
	/// <summary>
	/// The sprites check makes the body run once; until item info arrives, sprites stays null and
	/// update returns early.
	/// </summary>
	void setup() {
		if(item.itemInfo == null)
			return;
		if(sprites != null)
			return;
		ItemInfo iInfo = item.itemInfo;
		sprites = new SpriteRenderer[1];
		sprites [0] = mainSprite;
		refTrans = mainSprite.transform;
		// Skill scrolls show the skill's scroll image on mainSprite; other items use their prefab,
		// or their icon if there is no prefab.
		if(iInfo.valueType == ItemValueType.SkillIndex) {
			ushort index = (ushort)iInfo.value;
			SkillData
			scd = data.getSkillData(index);
			sprites [0].sprite = scd.scrollImg;
		}else {
			if(iInfo.data.prefab!=null) {
				GameObject obj =(GameObject) Instantiate(iInfo.data.prefab);
				obj.transform.parent = transform;
				obj.transform.localPosition = Vector3.zero;
				sprites = obj.GetComponentsInChildren<SpriteRenderer>();
				int removeIndex = -1;
				// A sprite named "shadow" (any case) is dropped by moving the last entry into its
				// place and shrinking the array, so color and alpha skip it; if several match,
				// only the last one is removed.
				for(int i = 0;i < sprites.Length;i++) {
					if(sprites[i].name.ToLower() == "shadow") {
						removeIndex = i;
					}
				}
				if(removeIndex >= 0) {
					sprites[removeIndex] = sprites[sprites.Length - 1];
					Array.Resize(ref sprites, sprites.Length - 1);
				}
                refTrans = obj.transform;
			}else if(iInfo.data.iconSprite != null) {
				sprites[0].sprite = iInfo.data.iconSprite;
			}
			
		}
		if(iInfo.data is ItemData) {
			ItemData itemData = iInfo.data as ItemData;
			float scale = itemData.shadowScale;
			if(shadow) {
				Vector3 v = shadow.transform.localScale;
				v *= scale;
				shadow.transform.localScale = v;
			}
		}
		// The starting upward force is 0.09..0.11 times boundsPower, and gravity is 0.008..0.012
		// per step.
		force = (0.1f + 0.01f * MyUtility.random(-1f, 1f))*item.boundsPower;
		gravity = (0.01f + MyUtility.random(-0.002f, 0.002f));
		isBounce = true;

		Vector3 lpos = refTrans.localPosition;
		lpos.y = MyUtility.random(0, 0.2f);
        refTrans.localPosition = lpos;
        SpriteDepthController ssc = GetComponent<SpriteDepthController>();
        if(ssc) {
            	ssc.refresh();
        }
    }
	bool isStopped = false;
	Vector2 lastPos = Vector2.zero;
	protected override void update() {
		base.update();
		setup();
		if(sprites == null)
			return;
		if(isBounce){
			if(refTrans) {
				Vector3 v = refTrans.localPosition;
				// Scaling by 50 means one step at 50 fps (deltaTime 0.02) applies exactly force
				// and gravity.
				v.y += force* Time.deltaTime * 50;
				force -= gravity * Time.deltaTime * 50;
				if(v.y <= 0) {
					// On hitting the ground, 76 percent of the speed is kept, reversed, minus
					// gravity. For example, force -0.1 with gravity 0.01 becomes 0.066, and
					// bouncing ends once the force falls below 0.02.
					force = -force * 0.76f- gravity;
					v.y = 0;
					if(isStopped)
						force = 0;

					if(force < 0.02f) {
						isBounce = false;
					}
				}
				refTrans.localPosition = v;
			}
		}
		if(item.canPick) {
			color = Color.white;
			alpha = 1;
		}else {
			color = Color.gray;
			alpha = 0.5f;
		}
		ItemData itemData= item.itemInfo.data as ItemData;
		// Items reserved for specific heroes stay half transparent unless the local player's hero
		// is on the list.
		if(itemData.specifiedHero!=null && itemData.specifiedHero.Length>0) {
			alpha = 0.5f;
			foreach(var hero in itemData.specifiedHero) {
				if(hero==myGame.player.hero) {
					alpha = 1f;
					break;
				}
			}
		}
		// A move of less than 0.005 units marks the item stopped, which zeroes the force on its
		// next ground hit.
		if(lastPos != (Vector2)transform.position) {
			if(distance(lastPos, (Vector2)transform.position,DisCompare.Less,0.005f)) {
				isStopped = true;
			}
		}
		lastPos = (Vector2)transform.position;

	}
}
