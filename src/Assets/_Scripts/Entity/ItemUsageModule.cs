/*
 * checkCanUse rejects items with no ItemData or with Nothing usage, items still on cooldown, and
 * hero-restricted items used by the wrong hero or a non-player. use runs only on the server and
 * does not call checkCanUse. It takes the item from its slot and starts the cooldown, then applies
 * recovery, buff, hero fragment and sound in that order.
 */
using UnityEngine;

// 使用消耗品:檢查能不能用,在server套用效果(回復、Buff、英雄碎片)
public class ItemUsageModule : NetModuleBase
{
	public bool checkCanUse(Creature crt, UseItemRequest request)
	{
		ItemData item = request.item.data as ItemData;
		if (item == null || item.usage == ItemUsage.Nothing)
		{
			return false;
		}
		if (crt.cdModule.isInCDTime(item))
		{
			return false;
		}
		Player p = crt as Player;
		if (item.specifiedHero != null && item.specifiedHero.Length > 0 && (p == null || System.Array.IndexOf(item.specifiedHero, p.hero) < 0))
		{
			return false;
		}
		return true;
	}

	public void use(Creature crt, UseItemRequest request)
	{
		if (isNotServer)
		{
			return;
		}
		ItemData item = request.item.data as ItemData;
		if (item == null)
		{
			return;
		}
		Player p = crt as Player;
		// A slotIndex at or past capacity means the item is not in storage, as with StuffItem's
		// 255.
		if (p != null && request.slotIndex < p.storage.capacity)
		{
			p.storage.getFromSlot(request.slotIndex);
		}
		crt.cdModule.setCDTimePercent(item);

		if (item.recoverHp != 0)
		{
			crt.cure(CureType.Hp, item.recoverHp);
		}
		if (item.recoverMp != 0)
		{
			crt.cure(CureType.Scroll, item.recoverMp);
		}
		if (item.recoverSp != 0)
		{
			crt.cure(CureType.MagicNum, item.recoverSp);
		}
		if (!string.IsNullOrEmpty(item.buffName))
		{
			Buff buff = myGame.buffModule.createBuff(item.buffName, crt, item.buffAcc);
			crt.addBuff(buff);
		}
		if (item.usage == ItemUsage.HeroFragment && p != null)
		{
			p.onGetHeroFragment(request.item);
		}

		if (!string.IsNullOrEmpty(item.sound))
		{
			SoundRequest req = new SoundRequest(item.sound);
			req.ent = crt;
			req.broadcast = true;
			soundMod.play(req);
		}
	}
}
