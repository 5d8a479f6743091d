/*
 * Item lying on the ground that every peer ages. On the server it is removed once its data's
 * lifeTime passes. After PICK_DELAY it goes to the first living player in playerInfos order who is
 * within PICK_RANGE and can take it.
 */
using System;
using UnityEngine;

/// <summary>
/// 掉在地上的物品,玩家走過去就撿起來
/// </summary>
public class StuffItem : Entity {
	const float PICK_DELAY = 0.5f;//掉出來後多久才能撿
	const float PICK_RANGE = 0.6f;

	public ItemInfo itemInfo;
	public float boundsPower;
	float timer;

	public bool canPick {
		get { return timer >= PICK_DELAY; }
	}

	protected override void update() {
		base.update();
		timer += Time.deltaTime;
		if (!isServer || itemInfo == null) {
			return;
		}
		ItemData itemData = itemInfo.data as ItemData;
		// A lifeTime of zero or less never expires.
		if (itemData != null && itemData.lifeTime > 0 && timer >= itemData.lifeTime) {
			destroy();
			return;
		}
		if (!canPick || myGame.playerInfos == null) {
			return;
		}
		foreach (PlayerInfo info in myGame.playerInfos) {
			Player p = info.ent;
			if (p && !p.isDead && distance(this, p, DisCompare.Less, PICK_RANGE) && pick(p, itemData)) {
				return;
			}
		}
	}

	bool pick(Player p, ItemData itemData) {
		if (itemData != null && itemData.specifiedHero != null && itemData.specifiedHero.Length > 0 &&
			Array.IndexOf(itemData.specifiedHero, p.hero) < 0) {
			return false;
		}
		if (itemData != null && itemData.useImmediately) {
			UseItemRequest req = new UseItemRequest();
			req.item = itemInfo;
			// ItemUsageModule.use empties a slot only when this index is below the storage
			// capacity.
			req.slotIndex = byte.MaxValue;//不是背包裡的
			myGame.itemUsageModule.use(p, req);
		} else if (p.storage.add(itemInfo)) {
			return false;//背包滿了
		}
		p.onGetHeroItem(itemInfo);
		destroy();
		return true;
	}
}
