/*
 * Drives the store panel: three tabs list goods from the store module's item, equipment and scroll
 * lists, filtered by player level and laid out as a two-column grid of GoodSlot instances.
 * Selecting a slot fills the detail area (icon, name, price, description) and sets up the row of
 * level buttons. Clicking or hovering a level button re-renders the description for that level.
 * Each tab's scroll offset, panel position and selected index are stored, so switching tabs
 * returns to where the player left off. update watches the player's money and reruns refresh when
 * it changes, which recolours prices and re-evaluates the buy and upgrade buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreUI : MyPanel
{
	public GameObject goodSlotContainer;
	public BoxCollider goodSlotContainerBox;
	public GoodSlot goodSlotPrefab;
	/// <summary>
	/// Slots for the current tab, resized by resizeList in _refresh; index i holds the i-th visible
	/// good.
	/// </summary>
	private GoodSlot[] goodSlotArr;
	private GoodSlot selectedSlot;
	private StoreGood selectedGood;
	/// <summary>
	/// Set by refreshGoodState: false when an owned good is already at its max level.
	/// refreshButtonState reads it to disable upgrading.
	/// </summary>
	private bool hasNextLevel;

	public PageTabGroup tabGroup;

	public UILabel describeText;
	public BoxCollider describeBox;
	public UIPanel goodAreaPanel;
	public UIScrollBar describeScrollBar;

	public IconSlot currGoodSlot;
	public UILabel currGoodName;
	public CoinMoney currGoodPrice;

	public GameObject buyBtn;
	public GameObject upgradeBtn;

	public StoreLevelButton[] levelButtons;

	public BoxCollider goodsBoxCollider;
	public Transform goodsScrollPane;

	/// <summary>
	/// Per-tab memory indexed by page (0 items, 1 equipment, 2 scrolls): selected slot index, panel
	/// local y and clip-range y. Written for the tab being left in _refresh and read back when a
	/// tab is shown.
	/// </summary>
	private int[] pageSelectIndex;
	private float[] pagePosY;
	private float[] pageScroll;

	private int currPage;
	/// <summary>
	/// Owned level of the selected good, or -1 when not owned; a level button click also moves it.
	/// Hover-out restores the description to this level.
	/// </summary>
	private int currLevel;
	/// <summary>
	/// Money seen at the last check; update compares against it so it refreshes only when the
	/// amount changes.
	/// </summary>
	private int lastMoney;
	
	protected override void start ()
	{
		base.start ();

		upgradeBtn.gameObject.SetActive (false);

		getEvent (buyBtn.gameObject).onClick = onBuyClick;
		getEvent (upgradeBtn.gameObject).onClick = onUpgradeClick;

		clearContainer (goodSlotContainer);
		tabGroup.onPageChange = onTabChange;
		tabGroup.setPage (currPage);

		pageSelectIndex = new int[3];
		pagePosY = new float[3];
        pageScroll = new float[3];

		// Each level button is given its own index and shares one click and one hover handler. The
		// handlers find the button by comparing GameObjects.
		for (int i = 0; i < levelButtons.Length; i++) {
			levelButtons [i].setLevel (i);
			getEvent (levelButtons [i]).onClick = onLevelClick;
			getEvent (levelButtons [i]).onHover = onLevelHover;
		}

		// Called once directly so the tab labels are set before any language change event.
		onLanguageChange ();
		myApp.onLanguageChange += onLanguageChange;
    }

	private void onLanguageChange() {
		tabGroup.tabs [0].label.text = getStr ("str_store_tab_item");
		tabGroup.tabs [1].label.text = getStr ("str_store_tab_equip");
		tabGroup.tabs [2].label.text = getStr ("str_store_tab_scroll");
	}

	private void onLevelClick(GameObject obj) {
		// Falls back to 0 if obj matches no button.
		int index = 0;
		for (int i = 0; i < levelButtons.Length; i++) {
			if (obj == levelButtons [i].gameObject) {
				index = i;
			}
		}
		// Clicking the already-chosen level just re-marks its button selected and leaves the
		// description unchanged.
		if (currLevel == index) {
			setButtonSelected (levelButtons [currLevel].gameObject, true);
			return;
		}

		for (int i = 0; i < levelButtons.Length; i++) {
			setButtonSelected (levelButtons [i].gameObject, false);
		}

		// currLevel now follows the click, so a later hover-out returns to the clicked level
		// rather than the owned one.
		currLevel = index;
		setButtonSelected (levelButtons [currLevel].gameObject, true);

		refreshGoodDescribe (currLevel);
	}

	private void onLevelHover(GameObject obj, bool isOver) {
		int index = 0;
		for (int i = 0; i < levelButtons.Length; i++) {
			if (obj == levelButtons [i].gameObject) {
				index = i;
			}
		}
		// Hovering previews that level's description. Leaving restores currLevel, clamped to 0
		// because an unowned good has currLevel -1.
		if (isOver) {
			refreshGoodDescribe (index);
		} else {
			int index2 = currLevel;
			if (index2 < 0) {
				index2 = 0;
			}
			refreshGoodDescribe (index2);
		}
	}

	private void refreshGoodDescribe(int level) {
		if (selectedGood == null) {
			return;
		}
		string describe = selectedGood.describe;
		if (!string.IsNullOrEmpty (describe)) {
			// A negative level looks up the text with the key alone; otherwise the level is passed
			// to getStr with the key.
			if (level < 0) {
				describeText.text = getStr (describe);
			} else {
				describeText.text = getStr (describe, level);
			}
		} else {
			describeText.text = " ";
		}
		// The collider height follows the label height, and its centre is (254 - h) / 2, which
		// keeps the top edge at 127. For h = 100 the centre is 77 and the box spans 27 to 127.
		Vector3 size = UIUtility.getLabelSize (describeText);
		var center = describeBox.center;
		var oriSize = describeBox.size;
		oriSize.y = size.y;
		center.y = (254 - size.y) / 2;
		describeBox.center = center;
		describeBox.size = oriSize;
	}

	private void onTabChange(int page) {
		_refresh (page);
	}

	protected override void update ()
	{
		base.update ();
		
		// Escape closes the panel. A money change reruns refresh so price colours and button
		// states follow purchases.
		if (isShow) {
			if (Input.GetKeyDown (KeyCode.Escape)) {
				hide ();
			}

			if (myGame) {
				if (lastMoney != myGame.player.money) {
					refresh ();
					lastMoney = myGame.player.money;
				}
			}
		}
	}

	/// <summary>
	/// Forgets every tab's scroll, position and selection, so each tab next opens at the top with
	/// its first slot.
	/// </summary>
	public void reset() {
		for (int i = 0; i < 3; i++) {
			pageScroll [i] = 0;
			pagePosY [i] = 0;
			pageSelectIndex [i] = 0;
		}
	}

	public void refresh() {
		_refresh (currPage);
	}

	private void _refresh(int page) {
		if (!myGame) {
			return;
		}
		// Saves the outgoing tab's scroll first, because currPage changes only near the end of
		// this method.
		pageScroll [currPage] = goodAreaPanel.clipRange.y;
		pagePosY [currPage] = goodAreaPanel.transform.localPosition.y;
		StoreGood[] storeGoodArr = null;
		var data = myGame.storeModule.storeData;
		if (page == 0) {
			storeGoodArr = data.itemList;
		} else if (page == 1) {
			storeGoodArr = data.equipList;
		} else if (page == 2) {
			storeGoodArr = data.scrollList;
		}

		// Skips entries whose id starts with store_sort and goods above the player's level. onShow
		// uses the same filter to hide empty tabs.
		int goodCount = 0;
		List<StoreGood> goodLst = new List<StoreGood> ();
		for (int i = 0; i < storeGoodArr.Length; i++) {
			if (storeGoodArr [i].id.StartsWith ("store_sort")) {
				continue;
			}
			if (myApp.playerAccount.playerLevel < storeGoodArr [i].unlockLevel) {
				continue;
			}
			goodLst.Add (storeGoodArr [i]);
			goodCount++;
		}
		// 如果当前类别没物品
		if (goodCount == 0) {
			// The fallback shows the item tab instead. goodLst is still empty here, so the item
			// goods become its only entries.
			page = 0;
			storeGoodArr = data.itemList;

			for (int i = 0; i < storeGoodArr.Length; i++) {
				if (storeGoodArr [i].id.StartsWith ("store_sort")) {
					continue;
				}
				if (myApp.playerAccount.playerLevel < storeGoodArr [i].unlockLevel) {
					continue;
				}
				goodLst.Add (storeGoodArr [i]);
				goodCount++;
			}
		}
        
		// resizeList makes goodSlotArr exactly goodCount long, so each slot index lines up with
		// goodLst.
		resizeList (ref goodSlotArr, goodCount, goodSlotPrefab, goodSlotContainer);
		for (int i = 0; i < goodSlotArr.Length; i++) {
			var key = goodSlotArr [i];
			key.index = i;
			var good = goodLst [i];
			key.set (good);
			refreshSlot (key);
			// Two columns 201 apart and rows 82 apart: slot 3 gets ix = 1, iy = 1 and sits at
			// (308, -133, -2).
			int ix = i % 2;
			int iy = Mathf.FloorToInt (i / 2);
			var position = new Vector3 (107 + 201 * ix, -51 - 82 * iy, -2);
			key.transform.localPosition = position;
			UIEventListener.Get (key.gameObject).onClick = onSlotClick;
		}

		// The container collider is fitted to the slots' combined bounds, trimmed by 4 in height.
		var bounds = NGUIMath.CalculateRelativeWidgetBounds(goodSlotContainer.transform, goodSlotContainer.transform);
		Vector2 size = bounds.size;
		size.y -= 4;
		goodSlotContainerBox.size = size;
        
		goodSlotContainerBox.center = bounds.center;

		currPage = page;

		var region = goodAreaPanel.clipRange;
		region.y = pageScroll [currPage];
		goodAreaPanel.clipRange = region;

		var pos = goodAreaPanel.transform.localPosition;
		pos.y = pagePosY [currPage];
		goodAreaPanel.transform.localPosition = pos;

		// Restores the tab's remembered selection, dropping to the first slot if the list is now
		// shorter than that index.
		int index = pageSelectIndex [currPage];
		if (index >= goodSlotArr.Length) {
			index = 0;
		}
		var key2 = goodSlotArr [index];
		// The previous highlight is cleared only when it belongs to a different slot.
		if (selectedSlot != null && selectedSlot != key2) {
			selectedSlot.isSelected = false;
			setButtonSelected (selectedSlot.gameObject, false);
			selectedSlot = null;
			selectedGood = null;
		}
		if (key2) {
			selectedSlot = key2;
			selectedSlot.isSelected = true;
			setButtonSelected (selectedSlot.gameObject, true);
			selectedGood = key2.good;
			refreshGoodState ();
			describeScrollBar.scrollValue = 0;
			pageSelectIndex [currPage] = key2.index;
		}
    }

	private void refreshAllSlot() {
		for (int i = 0; i < goodSlotArr.Length; i++) {
			var key = goodSlotArr [i];
			refreshSlot (key);
		}
	}

	/// <summary>
	/// Updates one slot's level text, price colour and new badge from the player's current
	/// ownership and money.
	/// </summary>
	private void refreshSlot(GoodSlot slot) {
		// 刷新物品的level label和money颜色
		var good = slot.good;
		// Unowned equipment and scrolls keep level -1 and take their max from the data tables.
		// Other good types keep both values at -1 and show no level text.
		int level = -1;
		int levelMax = -1;
		// 根据商品类型获取物品等级
		if (good.goodType == StoreGoodType.equip) {
			var equip = myGame.player.equipBody.getEquip (good.id);
			if (equip != null) {
				myGame.itemModule.getItemLevel (equip, out level, out levelMax);
			} else {
				var data = this.data.getEntityData<EquipData> (good.id);
				levelMax = data.valueMax;
				level = -1;
			}
		} else if (good.goodType == StoreGoodType.scroll) {
			var sp = myGame.player.equipBody.getScroll (good.id);
			if (sp != null) {
				myGame.itemModule.getItemLevel (sp, out level, out levelMax);
			} else {
				var data = this.data.getSkillData (good.id, 0);
				levelMax = data.levelMax;
				level = -1;
			}
		}
		// 物品等级显示
		string lvStr = string.Empty;
		// The text is one-based and names the level the next purchase gives: level -1 (not owned)
		// shows lv.1 and level 1 shows lv.3. At the max level it shows MAX.
		if (levelMax >= 0) {
			if (levelMax == level) {
				lvStr = "MAX";
			} else {
				lvStr = "lv." + (level + 2);
			}
		}
		slot.setLevel (lvStr);
		// 金钱显示颜色
		if (myGame.player.money >= good.price) {
			slot.setMoneyEnough (true);
		} else {
			slot.setMoneyEnough (false);
		}
		// 是否显示new
		var isNew = getIsNew (good.id);
		// Goods that unlock at level 1 or below never show the new badge, whatever is saved.
		if (good.unlockLevel <= 1) {
			isNew = false;
		}
		slot.isNew = isNew;
	}

	private void onSlotClick(GameObject obj) {
		var key = obj.GetComponent<GoodSlot>();
		// Clicking the already-selected slot does nothing.
		if (selectedSlot != null) {
			if (selectedSlot == key) {
				return;
			}
			selectedSlot.isSelected = false;
			setButtonSelected (selectedSlot.gameObject, false);
			selectedSlot = null;
			selectedGood = null;
		}
		if (key) {
			selectedSlot = key;
			selectedSlot.isSelected = true;
			setButtonSelected (selectedSlot.gameObject, true);
			selectedGood = key.good;
			// 如果商品为new, 取消new
			if (key.isNew) {
				markAsNotNew (key.good.id);
			}
			// refreshGoodState ends with refreshAllSlot, which rereads the saved flag and so
			// clears the badge just marked.
			refreshGoodState ();
			describeScrollBar.scrollValue = 0;
			// Remembered per tab so _refresh can reselect it.
			pageSelectIndex [currPage] = key.index;
		}
	}

	private void onBuyClick(GameObject obj) {
		// The button is disabled at once. It returns only through refreshButtonState, for instance
		// when update sees the money change and calls refresh.
		myGame.player.buy (selectedGood, true);
		setButtonEnabled (buyBtn, false);
	}

	private void onUpgradeClick(GameObject obj) {
		myGame.player.upgrade (selectedGood, true);
		setButtonEnabled (upgradeBtn, false);
	}

	/// <summary>
	/// Rebuilds the detail area and the level buttons for selectedGood.
	/// </summary>
	public void refreshGoodState()
	{
		var good = selectedGood;
		if (good == null) {
			return;
		}
		string spritename = null;
		if (selectedSlot != null) {
			spritename = selectedSlot.spriteName;
		}
		int level = -1;
		int nextLevel = -1;
		int levelMax = 0;
		// nextLevel is the level a purchase or upgrade leads to: 0 for an unowned good, otherwise
		// level + 1. It is capped at levelMax, and hitting the cap clears hasNextLevel.
		hasNextLevel = true;
		if (good.goodType == StoreGoodType.equip) {
			var equip = myGame.player.equipBody.getEquip (good.id);
			if (equip != null) {
				myGame.itemModule.getItemLevel (equip, out level, out levelMax);
				nextLevel = level + 1;
				if (nextLevel > levelMax) {
					nextLevel = levelMax;
					hasNextLevel = false;
				}
			} else {
				level = -1;
				nextLevel = 0;
			}
		} else if (good.goodType == StoreGoodType.scroll) {
			var scroll = myGame.player.equipBody.getScroll (good.id);
			if (scroll != null) {
				myGame.itemModule.getItemLevel (scroll, out level, out levelMax);
				nextLevel = level + 1;
				if (nextLevel > levelMax) {
					nextLevel = levelMax;
					hasNextLevel = false;
				}
			} else {
				level = -1;
				nextLevel = 0;
			}
		}

		// levelMax is then replaced with the data-table maximum, which decides how many level
		// buttons are enabled.
		if (good.goodType == StoreGoodType.equip) {
			var data = this.data.getEntityData<EquipData> (good.id);
			levelMax = data.valueMax;
		} else if (good.goodType == StoreGoodType.scroll) {
			var data = this.data.getSkillData (good.id, 0);
			levelMax = data.levelMax;
		}

		// nextLevel stays -1 only for goods that are neither equipment nor scroll; in that case
		// every level button is disabled.
		if (nextLevel < 0) {
			for (int i = 0; i < levelButtons.Length; i++) { 
				setButtonSelected (levelButtons [i].gameObject, false);
				levelButtons [i].setEnable (false);
			}
		} else {
			// Example: owned equipment at level 1 with a max of 3 enables buttons 0 to 3, selects
			// button 2 as the next level and marks button 1 as current.
			for (int i = 0; i < levelButtons.Length; i++) {
				setButtonSelected (levelButtons [i].gameObject, false);
				if (i <= levelMax) {
					levelButtons [i].setEnable (true);
				} else {
					levelButtons [i].setEnable (false);
				}
				levelButtons [i].isCurrLevel = false;
			}
			setButtonSelected (levelButtons [nextLevel].gameObject, true);
			if (level >= 0) {
				levelButtons [level].isCurrLevel = true;
			}
			currLevel = level;
		}


		setCurrGoodInfo (spritename, getStr (good.id), good.describe, nextLevel, good.price);
		refreshButtonState (good);
		refreshAllSlot ();
	}

	/// <summary>
	/// Shows buy for goods the player lacks and upgrade for owned equipment or scrolls. Each is
	/// enabled only when money covers the price. Upgrade also needs hasNextLevel, so
	/// refreshGoodState must run first.
	/// </summary>
	public void refreshButtonState(StoreGood good) {
		if (good == null) {
			return;
		}
		if (myGame.player) {
			bool hasItem = false;
			if (good.goodType == StoreGoodType.equip) {
				if (myGame.player.equipBody.getEquip (good.id) != null) {
					hasItem = true;
				}
			} else if (good.goodType == StoreGoodType.scroll) {
				if (myGame.player.equipBody.getScroll (good.id) != null) {
					hasItem = true;
				}
			}
			if (!hasItem) {
				buyBtn.gameObject.SetActive (true);
				if (myGame.player.money >= good.price) {
					setButtonEnabled (buyBtn, true);
				} else {
					setButtonEnabled (buyBtn, false);
				}
				upgradeBtn.gameObject.SetActive (false);
			} else {
				upgradeBtn.gameObject.SetActive (true);
				if (myGame.player.money >= good.price && hasNextLevel) {
					setButtonEnabled (upgradeBtn, true);
				} else {
					setButtonEnabled (upgradeBtn, false);
				}
				buyBtn.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// The description is rendered for nextLevel through refreshGoodDescribe.
	/// </summary>
	public void setCurrGoodInfo(string spriteName, string goodName, string describe, int nextLevel, int price) {
		currGoodSlot.spriteName = spriteName;
		currGoodName.text = goodName;
		currGoodPrice.setMoney (price);
		refreshGoodDescribe (nextLevel);
	}

	protected override void onShow ()
	{
		base.onShow ();

		// Counts each tab's visible goods with the same filter as _refresh and hides tabs that
		// would be empty.
		StoreGood[] storeGoodArr = null;
		var data = myGame.storeModule.storeData;
		for (int i = 0; i < 3; i++) {
			if (i == 0) {
				storeGoodArr = data.itemList;
			} else if (i == 1) {
				storeGoodArr = data.equipList;
			} else if (i == 2) {
				storeGoodArr = data.scrollList;
			}

			int count = 0;
			for (int j = 0; j < storeGoodArr.Length; j++) {
				if (storeGoodArr [j].id.StartsWith ("store_sort")) {
					continue;
				}
				if (myApp.playerAccount.playerLevel < storeGoodArr [j].unlockLevel) {
					continue;
				}
				count++;
			}
			if (count == 0) {
				tabGroup.setTabActive (i, false);
			} else {
				tabGroup.setTabActive (i, true);
			}
		}
		tabGroup.refresh ();
		refreshAllSlot ();

		// Syncs lastMoney so update does not refresh again right after the panel opens.
		if (myGame) {
			lastMoney = myGame.player.money;
		}
	}

	protected override void onHide ()
	{
		base.onHide ();
	}

	/// <summary>
	/// A good counts as new until markAsNotNew writes false under good_ plus its id; a key that was
	/// never written reads as true.
	/// </summary>
	private bool getIsNew(string goodID) {
		return save.read<bool> ("good_" + goodID, true);
	}

	private void markAsNotNew(string goodID) {
		save.write ("good_" + goodID, false);
	}
}
