/*
 * Holds the row widgets for the room roster and for round results, plus an empty RoomPlayerListUI
 * panel type. RoomPlayerSlot shows a human player or a robot and forwards its kick button to the
 * onKickClick callback set by the room screen. RoundResultSlot shows one player's statistics for a
 * round, switching its money and value columns between normal, boss, last-round and final-results
 * modes, and lays out up to five equipment icons.
 */
using UnityEngine;
using System;

public class RoomPlayerListUI : MyPanel
{
}

public class RoomPlayerSlot : UIBase {
	protected override void start() {
		base.start();
		getEvent(kickBtn).onClick = _onKickClick;
	}
	
	/// <summary>
	/// Forwards the slot's info to the handler, and does nothing if no handler is set.
	/// </summary>
	void _onKickClick(GameObject obj)
	{
		if(onKickClick != null)
		{
			onKickClick(info);
		}
	}
	
	public void set(ClientPlayer info, int index) {
		this.info = info;
		nameText.text = info.userName;
		// Resetting the flag makes update fetch the avatar again for the new player.
		hasSetAvater = false;
		var isReady = info.isReady;
		if(!isReady)
		{
			readyLabel.gameObject.SetActive(false);
		}
		else
		{
			readyLabel.gameObject.SetActive(true);
		}
		head.gameObject.SetActive(true);
		
		// Rows alternate between two background colors by index parity.
		this.bg.color = index % 2 == 0 ? bgColor0 : bgColor1;
		isRobot = false;
	}
	
	protected override void update()
	{
		base.update();
		// The avatar is polled every frame until the lobby returns a texture, then polling stops.
		if(info != null && !hasSetAvater)
		{
			var avatar = steam.lobby.getAvatar(info.userName);
			if(avatar)
			{
				head.mainTexture = avatar;
				hasSetAvater = true;
			}
		}
	}
	
	public void setAsRobot(int index)
	{
		nameText.text = getStr("ui_playerList_comp");
		readyLabel.gameObject.SetActive(false);
		this.bg.color = index % 2 == 0 ? bgColor0 : bgColor1;
		head.gameObject.SetActive(false);
		isRobot = true;
	}
	
	public void setKickBtnVisible(bool b)
	{
		kickBtn.gameObject.SetActive(b);
	}
	
	public UILabel nameText;
	public UITexture head;
	
	public GameObject kickBtn;
	public Action<ClientPlayer> onKickClick;

	public UILabel readyLabel;
	
	public UISprite bg;
	public Color bgColor0;
	public Color bgColor1;

	public ClientPlayer info;
	
	public bool isRobot;

	bool hasSetAvater;
}

public class RoundResultSlot : UIBase
{
	/// <summary>
	/// Builds the five equipment icon slots once, so set can reuse them by index.
	/// </summary>
	protected override void awake()
	{
		base.awake();
		clearContainer(itemSlotContainer);
		itemSlotArr  = new ResultsEquipSlot[5];
		for(int i=0; i < 5; i++)
		{
			var slot = Instantiate(itemSlotPrefab);
			slot.setParent(itemSlotContainer);
			itemSlotArr[i] = slot;
		}
		itemSlotContainer.repositionNow = true;
	}
	
	protected override void start()
	{
		base.start();
	}
	
	public void setIndex(int index)
	{
		this.index = index;
		
		// Applies the alternating row color and stores the index that set later uses for non-self
		// rows; call it before set.
		for(int i=0; i < bg.Length; i++)
		{
			if(index % 2 == 0)
			{
				bg[i].color = otherBGColor;
			}
			else
			{
				bg[i].color = otherBGColor2;
			}
		}
	}
	
	public void setRank(int rank)
	{
		// Rank is zero-based, so rank 0 shows "#1".
		rankLabel.text = "#"+(rank+1);
		crown.enabled = false;
	}
	
	public void set(int rank, PlayerInfo pi, RoundResult fpi, bool isBossLevel, bool isLastRound, bool isFinalResults)
	{
		setRank(rank);
		
		var isSelf = pi.isSelf;
		
		var escaper = myApp.endGameRecord.escaper;
		if(isLastRound || isFinalResults) {
			if(pi.index == escaper) {
				crown.gameObject.SetActive(true);
			} else {
				crown.gameObject.SetActive(false);
			}
		} else {
			rankLabel.gameObject.SetActive(true);
			crown.gameObject.SetActive(true);
		}
		
		nameText.text = pi.userName;

		var heroData = data.heroDataContainer.dataArr[pi.heroIndex];
		head.spriteName = heroData.headImg.name;
		
		if(fpi != null)
		{
			dragonKiller.gameObject.SetActive(fpi.killBossCount > 0);
			killLabel.text = fpi.killCount + string.Empty;
			deathLabel.text = fpi.deathCount + string.Empty;
			if(isBossLevel)
			{
				damageLabel.text = Mathf.Round(fpi.damageToBoss) + string.Empty;
			}
			else
			{
				damageLabel.text = Mathf.Round(fpi.damageValue) + string.Empty;
			}
			hurtLabel.text = Mathf.Round(fpi.hurtValue) + string.Empty;
			foodLabel.text = Mathf.Round(fpi.ateFood) + string.Empty;
			// The money column shows the altar count in the last round, the boss score on a boss
			// level, and earned money otherwise.
			if(isLastRound)
			{
				// 最后一轮显示加权因素
				moneyLabel.text = fpi.altarCount + string.Empty;
			}
			else if(isBossLevel)
			{
				moneyLabel.text = fpi.bossScore + string.Empty;
			}
			else
			{
				moneyLabel.text = fpi.earnedMoney + string.Empty;
			}
		}
		// The value column shows kills of jelly and boxes opened for final results, stays empty
		// for the last round or when there is no result, and otherwise shows the rank money.
		if(isFinalResults && fpi != null)
		{
			valueText.text = fpi.killJelly+"/"+fpi.openBox;
		}
		else if(isLastRound || fpi == null)
		{
			valueText.text = string.Empty;
		}
		else
		{
			valueText.text = fpi.rankMoney + string.Empty;
		}
		
		for(int i=0; i < bg.Length; i++)
		{
			if(isSelf)
			{
				bg[i].color = selfBGColor;
			}
			else
			{
				if(index % 2 == 0)
				{
					bg[i].color = otherBGColor;
				}
				else
				{
					bg[i].color = otherBGColor2;
				}
			}
		}
		var fgColor = isSelf ? selfFGColor : otherFGColor;
		nameText.color = fgColor;
		killLabel.color = fgColor;
		deathLabel.color = fgColor;
		damageLabel.color = fgColor;
		hurtLabel.color = fgColor;
		foodLabel.color = fgColor;
		moneyLabel.color = fgColor;
		valueText.color = fgColor;
		rankLabel.color = fgColor;
		
		panel.alpha = 1.0f;

		// 装备
		int counter = 0;
		ushort[] equips = null;
		byte[] levels = null;
		if(fpi != null)
		{
			fpi.readEquips();
			equips = fpi.equips;
			levels = fpi.equipsLevel;
		}
		if(equips != null)
		{
			for(int i=0;i < equips.Length; i++)
			{
				// An entry of ushort.MaxValue is empty and skipped, so the shown icons are packed
				// to the front.
				if(equips[i] == ushort.MaxValue) {
					continue;
				}
				string iconName = string.Empty;
				// The first three entries are skill ids, whose icon comes from the skill's group;
				// later entries are equipment ids.
				if(i < 3)
				{
					SkillData skillData = Database.instance.getSkillData(equips[i]);
					iconName = skillData.group.iconName;
				}
				else 
				{
					EquipData equipData = data.getEntityData<EquipData>(equips[i]);
					iconName = equipData.iconName;
				}
				// Stored levels are zero-based, so a stored 0 shows as "lv1".
				int level = levels[i] + 1;
				itemSlotArr[counter].sprite.spriteName = iconName;
				itemSlotArr[counter].label.text = "lv" + level;
				itemSlotArr[counter].gameObject.SetActive(true);
				itemSlotArr[counter].sprite.MakePixelPerfect();
				counter ++;
			}
		}
		
		// Hides every icon slot past the last one filled.
		for(int i=counter; i < 5;i++)
		{
			if(itemSlotArr != null && itemSlotArr[i] != null)
			{
				itemSlotArr[i].gameObject.SetActive(false);
			}
		}
	}
	
	public void set(string name, string value, bool isDisconnected)
	{
		nameText.text = name;
		valueText.text = value;
		
		// A disconnected player's row is dimmed to 0.75 alpha and its value replaced with "X".
		if(isDisconnected)
		{
			panel.alpha = 0.75f;
			valueText.text = "X";
		}
		else
		{
			panel.alpha = 1;
		}
	}
	
	public Color selfBGColor;
	public Color selfFGColor;
	public Color otherBGColor;
	public Color otherBGColor2;
	public Color otherFGColor;
	
	public UISprite[] bg;

	public UISprite dragonKiller;
	public UISprite crown;
	public UISprite head;

	public UILabel rankLabel;
	public UILabel nameText;
	public UILabel killLabel;
	public UILabel deathLabel;
	public UILabel damageLabel;
	public UILabel hurtLabel;
	public UILabel foodLabel;
	public UILabel moneyLabel;
	public UILabel valueText;
	
	public Color[] rankColor;
	public string[] crownImg;
	public UIPanel panel;
	public ResultsEquipSlot itemSlotPrefab;
	public UIGrid itemSlotContainer;

	ResultsEquipSlot[] itemSlotArr;
	
	int index;
}
