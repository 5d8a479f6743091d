/*
 * Drives the room screen a player sees after joining or creating a match: hero and skin choice,
 * the ready/cancel toggle, chat input, the player roster with kick buttons, and host-only
 * controls. Hero picks arrive through the callback installed on HeroPickUI in onShow, and skin
 * buttons write the choice into playerAccount before refreshing the preview animation. Every
 * frame, update reconciles button state with the lobby module's ready flag and countdown.
 * onRefreshPlayerList rebuilds the roster from lobbyModule, and onEndEdit and update share the
 * isEndEditing flag so that one Enter press can send a chat line without reopening the field.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using UnityEngine.Networking;

public class RoomCharUI : MyPanel
{
	protected override void start()
	{
		base.start();
		clearContainer(playerSlotContainer);
		
		heroPickUI = this.ui.getUI<HeroPickUI>();
		
		getEvent(cancelButton).onClick = onCancelClick;
		getEvent(confirmButton).onClick = onConfirmClick;
		getEvent(forceStartBtn).onClick = onForceStartClick;
		getEvent(addRobotBtn).onClick = onAddRobotClick;
		getEvent(heroExpTip).onHover = onHeroExpHover;
		
		forceStartBtn.gameObject.SetActive(false);
		addRobotBtn.gameObject.SetActive(false);
		countdownLabel.text = string.Empty;
		
		inputField.gameObject.SetActive(false);
		roomNameLabel.gameObject.SetActive(false);
		
		for(var i = 0; i < this.skinButtons.Length; i++)
		{
			getEvent(skinButtons[i]).onClick = onSkinButtonClick;
		}
		
		// Buying DLC can change which heroes and skins are usable, so both the hero slots and the
		// skin buttons are redrawn.
		myApp.purchaseModule.onDLCPurchaseSuccess += onDLCPurchaseSuccess;
	}
	
	void onDLCPurchaseSuccess()
	{
		heroPickUI.refreshHeroSlots();
		refreshSkinButtons();
	}
	
	/// <summary>
	/// Positions the shared TipUI on the hovered object, then shifts it in local space before
	/// showing the text; leaving the object hides it.
	/// </summary>
	void onHeroExpHover(GameObject obj, bool isOver)
	{
		if(isOver)
		{
			var ui = this.ui.getUI<TipUI>();
			ui.targetObj = obj;
			ui.transform.position = obj.transform.position;
			var pos = ui.transform.localPosition;
			pos.x += -102;
			pos.y += -56;
			ui.transform.localPosition = pos;
			ui.showAndSetText(getStr("ui_heroExp_tip"));
		}
		else
		{
			var ui = this.ui.getUI<TipUI>();
			ui.hide();
		}
	}
	
	void onSkinButtonClick(GameObject obj)
	{
		// The skin index is the clicked button's position in skinButtons, falling back to 0 if no
		// button matches.
		int skinIndex = 0;
		for(var i =0; i < skinButtons.Length; i ++)
		{
			if(skinButtons[i].gameObject == obj)
			{
				skinIndex = i;
				break;
			}
		}
		
		var heroIndex = myApp.playerAccount.heroIndex;
		
		// Only a real change is saved, after which the preview animation restarts with the new
		// skin's prefix and the hero slots are redrawn.
		if (myApp.playerAccount.heroSkinArr[heroIndex] != skinIndex)
		{
			myApp.playerAccount.setSkinIndex(heroIndex, skinIndex);
			refreshSkinButtons();
			
			int skinCurr = myApp.playerAccount.heroSkinArr[heroIndex];
			var heroData = data.heroDataContainer.dataArr[heroIndex];
			selectHero.namePrefix = heroData.getAnimPrefix(skinCurr);
			selectHero.Reset();
			heroPickUI.refreshHeroSlots();
		}
	}
	
	/// <summary>
	/// Hides the skin row when no concrete hero is chosen (heroIndex below 0); otherwise it redraws
	/// every button and marks the hero's saved skin as selected.
	/// </summary>
	void refreshSkinButtons()
	{
		var heroIndex = myApp.playerAccount.heroIndex;
		if(heroIndex >= 0)
		{
			skinButtonsObj.SetActive(true);
			var heroData = data.heroDataContainer.dataArr[heroIndex];
			
			for(var i = 0; i < this.skinButtons.Length; i ++)
			{
				// Skin 0 is always usable; the other skins need isPro and otherwise show a
				// disabled locked sprite.
				var canUseSkin = myApp.isPro || i == 0;
				if(canUseSkin)
				{
					skinButtons[i].sprite.spriteName = heroData.hero + "_" + i;
					skinButtons[i].setEnable(true);
				}
				else
				{
					skinButtons[i].sprite.spriteName = "unlock";
					skinButtons[i].setEnable(false);
				}
				skinButtons[i].isSelected = false;
			}
			
			int skinCurr = myApp.playerAccount.heroSkinArr[heroIndex];
			skinButtons[skinCurr].isSelected = true;
		}
		else
		{
			skinButtonsObj.SetActive(false);
		}
	}
	
	protected override void update()
	{
		base.update();
		
		updateReadyState();
		
		// While the chat field has focus, Escape drops focus. Otherwise releasing Enter focuses
		// the field, unless onEndEdit has just sent a line on the same key press, in which case
		// only the flag is cleared.
		var curSelectedGameObject = EventSystem.current.currentSelectedGameObject;
		if(curSelectedGameObject == inputField.gameObject)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				EventSystem.current.SetSelectedGameObject(null);
			}
		}
		else
		{
			if(Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
			{
				if(!isEndEditing)
				{
					EventSystem.current.SetSelectedGameObject(inputField.gameObject);
				}
				isEndEditing = false;
			}
		}
		
		// During the start countdown, cancel, force start, add robot and the menu's return button
		// are all disabled, so the room can no longer change.
		if(myApp.lobbyModule.isStartCountDown())
		{
			setButtonEnabled(cancelButton, false);
			setButtonEnabled(forceStartBtn, false);
			setButtonEnabled(addRobotBtn, false);
			if(isShow)
			{
				var ui = this.ui.getUI<MenuUI>();
				ui.setReturnButtonEnable(false);
			}
		}
		else
		{
			var myPlayer = myApp.lobbyModule.myClientPlayer;
			if(myPlayer != null)
			{
				// Cancel is only usable once the local player is ready.
				var isReady = myPlayer.isReady;
				if(isReady)
				{
					setButtonEnabled(cancelButton, true);
				}
				else
				{
					setButtonEnabled(cancelButton, false);
				}
			}
			
			setButtonEnabled(forceStartBtn, true);
			setButtonEnabled(addRobotBtn, true);
			if(isShow)
			{
				var ui = this.ui.getUI<MenuUI>();
				ui.setReturnButtonEnable(true);
			}
		}
		
		// Kick buttons appear only for the host and only before the countdown, on robot rows (null
		// info) and on every player except the room owner.
		for(var i =0; i < playerSlotArr.Length; i ++)
		{
			var visible = false;
			if(isServer)
			{
				if(!myApp.lobbyModule.isStartCountDown())
				{
					if(playerSlotArr[i].info == null)
					{
						// robot
						visible = true;
					}
					else if(!playerSlotArr[i].info.isHost)
					{
						// 不是房主
						visible = true;
					}
				}
			}
			playerSlotArr[i].setKickBtnVisible(visible);
		}
	}
	
	public void clearChatText()
	{
		chatContent.Clear();
	}
	
	public void onChatTextChange(string str)
	{
		chatContent.Add(str);
	}
	
	/// <summary>
	/// Acts only when Enter is held down on this frame, so losing focus by clicking elsewhere does
	/// not send anything. Blank text is not sent, but the field is still cleared.
	/// </summary>
	public void onEndEdit(string str)
	{
		if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			var text = inputField.text;
			text = text.Trim();
			if(!string.IsNullOrEmpty(text))
			{
				myApp.lobbyModule.say(text);
			}
			inputField.text = string.Empty;
			
			// Marks this key press as handled for update's Enter check, drops focus, then gives
			// focus back to the field after 0.2 seconds so the player can keep typing.
			isEndEditing = true;
			EventSystem.current.SetSelectedGameObject(null);
			
			invoke(()=>{
				EventSystem.current.SetSelectedGameObject(inputField.gameObject);
			},0.2f);
			
			if(MyUtility.hasChineseString(text))
			{
				this.ui.getUI<InGameChatUI>().showIMEWarning = true;
			}
		}
	}
	
	/// <summary>
	/// Keeps the confirm and cancel buttons mutually exclusive and mirrors the server's ready flag
	/// into the hero picker.
	/// </summary>
	void updateReadyState()
	{
		var myPlayer = myApp.lobbyModule.myClientPlayer;
		if(myPlayer != null)
		{
			var isReady = myPlayer.isReady;
			heroPickUI.setReady(isReady);
			
			if(isReady)
			{
				cancelButton.gameObject.SetActive(true);
				confirmButton.gameObject.SetActive(false);
			}
			else
			{
				cancelButton.gameObject.SetActive(false);
				confirmButton.gameObject.SetActive(true);
			}
		}
	}
	
	void onHeroSelect(HeroData heroData)
	{
		// A null hero means the random slot: the preview shows the random animation and the lobby
		// is given -1 as the preferred hero.
		if(heroData == null)
		{
			nameLabel.text = getStr("ui_hero_random");
			featureLabel.text = string.Empty;
			heroExp.setValue(0);
			
			selectHero.namePrefix = "random_";
			selectHero.Reset();
			
			myApp.lobbyModule.setPreferHero(-1);
		}
		else
		{
			// select hero
			nameLabel.text = getStr(heroData.hero.ToString());
			
			featureLabel.text = getStr("ui_char_feature") + getStr(heroData.feature);
			var localPos = featureLabel.transform.localPosition;
			// Places the feature text 16 units to the right of the name label's rendered width.
			// For example, a name at x 100 and width 80 puts the feature at x 196.
			localPos.x = nameLabel.transform.localPosition.x + nameLabel.getLabelSize().x + 16;
			featureLabel.transform.localPosition = localPos;
			
			int index = heroData.index;
			float expTotal = myApp.playerAccount.heroExpList[index];
			// Experience is shown as a fraction of heroExpMax, so 250 exp with a max of 1000 fills
			// the bar to 0.25.
			heroExp.setValue((float)expTotal / (float)data.heroExpMax);
			
			var heroSkinIndex = myApp.playerAccount.heroSkinArr[index];
			
			selectHero.namePrefix = heroData.getAnimPrefix(heroSkinIndex);
			selectHero.Reset();
			
			if(index >= 0)
			{
				myApp.lobbyModule.setPreferHero(index);
			}
		}
		
		refreshSkinButtons();
	}

	void onCancelClick(GameObject obj)
	{
		myApp.lobbyModule.setReady(false);
	}
	
	void onConfirmClick(GameObject obj)
	{
		// ready
		myApp.lobbyModule.setReady(true);
	}
	
	void onForceStartClick(GameObject obj)
	{
		myApp.lobbyModule.startCountDown();
	}
	
	void onAddRobotClick(GameObject obj)
	{
		var success = myApp.lobbyModule.addRobot();
		if(!success)
		{
			var ui = this.ui.getUI<WarningUI>();
			ui.set(getStr("ui_warning_addRobotFull"), 0);
			ui.show();
		}
	}
	
	public void onRefreshPlayerList()
	{
		// The room name is shown only while this panel is visible.
		roomNameLabel.text = string.Empty;
		if(isShow)
		{
			roomNameText.text = myApp.lobbyModule.roomName;
		}
		else
		{
			roomNameText.text = string.Empty;
		}
		playerCountLabel.text = string.Format(getStr("str_lobby_member"), myApp.lobbyModule.playerCount);
		roundCountLabel.text = string.Format(getStr("str_lobby_round"), myApp.lobbyModule.roundCount);
		
		var lobbyPlayerList = myApp.lobbyModule.lobbyPlayerList;
		// Real players fill the first slots in list order, and robots take the remaining slots
		// after them.
		var totalCount = lobbyPlayerList.Count + myApp.lobbyModule.robotCount;
		resizeList(ref playerSlotArr, totalCount, playerSlotPrefab, playerSlotContainer);
		
		bool allReady = true;
		for(var i =0; i < playerSlotArr.Length; i ++)
		{
			if(i < lobbyPlayerList.Count)
			{
				playerSlotArr[i].set(lobbyPlayerList[i], i);
				if(!lobbyPlayerList[i].isReady)
				{
					allReady = false;
				}
			}
			else
			{
				playerSlotArr[i].setAsRobot(i);
			}
			playerSlotArr[i].onKickClick = onKickClick;
		}
		
		playerSlotContainer.repositionNow = true;
		
		if(isServer)
		{
			// The host's force-start button follows allReady only while the room is short of
			// players or someone is not ready. For example, 2 of 4 players who are both ready show
			// it, and one unready player hides it; a full, all-ready room leaves it as it was.
			if(lobbyPlayerList.Count < myApp.lobbyModule.playerCount || !allReady)
			{
				forceStartBtn.gameObject.SetActive(allReady);
			}
			addRobotBtn.gameObject.SetActive(true);
		}
		else
		{
			addRobotBtn.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// A null player is how a robot row's kick is reported, so it removes one robot instead of
	/// kicking someone.
	/// </summary>
	void onKickClick(ClientPlayer player)
	{
		if(player == null)
		{
			// remove robot
			myApp.lobbyModule.reduceRobot();
		}
		else
		{
			myApp.lobbyModule.kickPlayer(player);
		}
	}
	
	protected override void onShow()
	{
		base.onShow();
		// Takes over the shared menu's return button and the hero picker's callback each time this
		// page is shown, since other pages install their own handlers.
		ui.getUI<MenuUI>().onReturnClick = ()=>{
			onReturnClick();
		};
		
		heroPickUI.onHeroSelect = (heroData)=>{
			onHeroSelect(heroData);
		};
		heroPickUI.showRandomSlot = true;
		heroPickUI.refreshHeroSlots();
		heroPickUI.transform.localPosition = new Vector3(0, 10f, 0);
		
		
		// A saved hero the account can no longer use falls back to hero 0.
		var index = myApp.playerAccount.heroIndex;
		if(index >= 0)
		{
			var canUse = myApp.purchaseModule.canUseHero(index);
			if(!canUse)
			{
				index = 0;
				myApp.playerAccount.heroIndex = index;
			}
		}
		// The picker's slot 0 is the random slot, so the hero index is offset by one and -1
		// selects random.
		heroPickUI.setSelectedSlot(index + 1, true);
		
		inputField.gameObject.SetActive(true);
		roomNameText.gameObject.SetActive(true);
		
		refreshSkinButtons();
	}
	
	protected override void onHide()
	{
		base.onHide();
		inputField.gameObject.SetActive(false);
		
		roomNameText.gameObject.SetActive(false);
		roomNameText.text = string.Empty;
		
		var menuUI = this.ui.getUI<MenuUI>();
		// Re-enables the return button in case the panel was hidden during a countdown.
		menuUI.setReturnButtonEnable(true);
	}
	
	void onReturnClick()
	{
		var warningUI = ui.getUI<WarningUI>();
		string text = string.Empty;
		// The host and clients see different confirmation texts before leaving.
		if(isServer)
		{
			text = getStr("ui_warning_exitRoomCheck_S");
		}
		else
		{
			text = getStr("ui_warning_exitRoomCheck_C");
		}
		warningUI.set(text, 1, onReturnCheck);
		warningUI.show();
	}
	
	void onReturnCheck(bool result)
	{
		if(result)
		{
			// Only a confirmed dialog closes the room and returns to the main lobby page.
			myApp.lobbyModule.closeRoom();
			ui.switchPage(UIManager.Page.LobbyMain);
		}
	}

	HeroPickUI heroPickUI;

	public UISpriteAnimation selectHero;

	public UILabel nameLabel;
	public UILabel featureLabel;
	public ValueBar heroExp;
	
	public GameObject cancelButton;
	public GameObject confirmButton;
	public GameObject forceStartBtn;
	public GameObject addRobotBtn;
	
	public RoomPlayerSlot playerSlotPrefab;
	public UIGrid playerSlotContainer;
	RoomPlayerSlot[] playerSlotArr = new RoomPlayerSlot[0];
	
	public Text roomNameText;
	public UILabel roomNameLabel;
	public UILabel roundCountLabel;
	public UILabel playerCountLabel;
	public UILabel countdownLabel;
	/// <summary>
	/// Not read or written by any method of this class.
	/// </summary>
	int countdownCount;
	
	
	public UITextList chatContent;
	public InputField inputField;
	/// <summary>
	/// Set by onEndEdit and cleared by update on Enter release, so that the release of the Enter
	/// press that sent a line does not refocus the chat field.
	/// </summary>
	bool isEndEditing;
	
	public GameObject skinButtonsObj;
	public SkinButton[] skinButtons;

	public BoxCollider heroExpTip;
}
