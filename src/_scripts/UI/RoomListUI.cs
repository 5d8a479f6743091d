/*
 * Shows the list of rooms found by matchmaking and lets the player select one, join it, refresh
 * the list or open room creation. RoomListUI turns lobby.roomInfoList into RoomInfoSlot rows, each
 * showing one RoomInfo with its ping and round progress. A row click sets selectedSlot, which
 * together with the isRefeshing and isWaitJoinResult flags decides each frame whether the refresh
 * and join buttons are enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;

public class RoomInfoSlot : UIBase
{
	protected override void start()
	{
		base.start();
		highlight.enabled = false;
		lockImg.gameObject.SetActive(false);
	}
	
	public bool isSelected
	{
		set
		{
			highlight.enabled = value;
		}
	}
	
	protected override void update()
	{
		base.update();
		
		// The lock icon is repositioned every frame while layoutTimer is positive.
		if(layoutTimer > 0) {
			refreshLockPos();
			layoutTimer -= Time.deltaTime;
		}
		
		// Ping shows "--" until the room's ping has finished, then its measured time.
		pingField.text = "--";
		if(roomInfo != null && roomInfo.ping != null && roomInfo.ping.isDone)
		{
			pingField.text = roomInfo.ping.time + string.Empty;
		}
	}
	
	public void set(RoomInfo roomInfo)
	{
		this.roomInfo = roomInfo;
		hostPlayerField.text = roomInfo.hostPlayer;
		roomNameField.text = roomInfo.name;
		if(roomInfo.name=="admin test"){
			roomNameField.text = "[66FF99]"+roomInfo.name+"[-]";
		}
		playerCountField.text = roomInfo.playerCount+"/"+roomInfo.playerCountMax;
		roundCountField.text = roomInfo.roundCount+string.Empty;
		
		string str;
		// A round key is built from the progress number while progress is within the round count;
		// beyond that the last-round text is used. For example, 3 rounds with progress 2 gives
		// "ui_roomList_round_2", and progress 4 gives "ui_roomList_round_last".
		if(roomInfo.progress <= roomInfo.roundCount)
		{
			str = getStr("ui_roomList_round_" + roomInfo.progress);
		}
		else
		{
			str = getStr("ui_roomList_round_last");
		}
		progressField.text = str;
		lockImg.gameObject.SetActive(false);
	}
	
	void refreshLockPos()
	{
		// 设置锁的位置
		lockImg.gameObject.SetActive(true);
		Bounds roomNameBounds = NGUIMath.CalculateRelativeWidgetBounds(roomNameField.transform);
		// Puts the lock 12 units past the right edge of the room name, using the name label's
		// scaled bounds width plus its local x.
		float lockPos = roomNameBounds.size.x * roomNameField.transform.localScale.x + roomNameField.transform.localPosition.x + 12f;
		lockImg.transform.localPosition = new Vector3(lockPos, 0, 0);
	}

	public UILabel hostPlayerField;
	public UILabel roomNameField;
	public UILabel playerCountField;
	public UILabel roundCountField;
	public UILabel progressField;
	public UILabel pingField;
	public UISprite highlight;
	public UISprite lockImg;
	[HideInInspector]
	public RoomInfo roomInfo;
	float layoutTimer;
}


public class RoomListUI : MyPanel
{
	protected override void start() {
		base.start();
		warningText.enabled = false;
		
		getEvent(joinBtn).onClick = onJoinRoomClick;
		getEvent(refreshBtn).onClick = onRefreshBtnClick;
		getEvent(createRoomBtn).onClick = onCreateRoomBtnClick;
		
		getEvent(joinTip).onHover = onJoinRoomHover;
		
		clearContainer(roomInfoContainer);
		lobby = myApp.lobbyModule;
		
		showNoFacilitatorWarning(2);
	}
	
	protected override void update() {
		base.update();
		// Refresh stays disabled while either this panel's request or the lobby's own refresh is
		// running.
		if(isRefeshing || myApp.lobbyModule.isRoomListRefreshing)
		{
			setButtonEnabled(refreshBtn, false);
		}
		else
		{
			setButtonEnabled(refreshBtn, true);
		}
		// Join needs a selected room that has not started, and no join already waiting for its
		// result.
		if(isWaitJoinResult)
		{
			setButtonEnabled(joinBtn, false);
		}
		else if(selectedSlot == null)
		{
			// no room selected
			setButtonEnabled(joinBtn, false);
		}
		else if(selectedSlot.roomInfo.isStarted)
		{
			// room started
			setButtonEnabled(joinBtn, false);
		}
		else
		{
			setButtonEnabled(joinBtn, true);
		}
	}
	
	/// <summary>
	/// Called when a new room list is available. It clears the refreshing flag, resizes the row
	/// array to match, rebinds each row's click, redraws it, and by default scrolls back to the
	/// top.
	/// </summary>
	public void refresh(bool doScroll = true)
	{
		isRefeshing = false;
		
		var roomInfoList = lobby.roomInfoList;
		resizeList(ref roomInfoSlotArr, roomInfoList.Count, roomInfoSlotPrefab, roomInfoContainer);
		
		for(var i = 0; i < roomInfoList.Count; i ++)
		{
			var info = roomInfoList[i];
			var slot = roomInfoSlotArr[i];
			
			getEvent(slot).onClick = onSlotClick;
			
			roomInfoSlotArr[i].set(info);
		}
		roomInfoContainer.Reposition();

		if(doScroll)
		{
			scrollBar.scrollValue = 0;
		}
	}
	
	public void clearSelectedSlot()
	{
		if(selectedSlot != null)
		{
			selectedSlot.isSelected = false;
		}
		selectedSlot = null;
	}
	
	/// <summary>
	/// Moves the highlight to the clicked row; the row is looked up from the clicked object's
	/// RoomInfoSlot component.
	/// </summary>
	void onSlotClick(GameObject obj)
	{
		RoomInfoSlot slot = obj.GetComponent<RoomInfoSlot>();
		if(selectedSlot != null)
		{
			selectedSlot.isSelected = false;
		}
		selectedSlot = slot;
		selectedSlot.isSelected = true;
	}
	
	void onCreateRoomBtnClick(GameObject obj)
	{
		var ui = this.ui.getUI<CreateRoomUI>();
		ui.show();
	}
	
	public void onCancelCreateRoomClick()
	{
		setButtonEnabled(createRoomBtn, true);
	}
	
	void onRefreshBtnClick(GameObject obj)
	{
		isRefeshing = true;
		lobby.listMatch();
	}
	
	void onJoinRoomClick(GameObject obj)
	{
		connectToRoom();
	}
	
	void onJoinRoomHover(GameObject obj, bool isOver)
	{
		if(isOver)
		{
			string text = string.Empty;
			if(selectedSlot == null)
			{
				text = getStr("ui_roomList_noSelectedSlot");
			}
			else if(selectedSlot.roomInfo.isStarted)
			{
				text = getStr("ui_roomList_slotStarted");
			}

			var ui = this.ui.getUI<TipUI>();
			ui.targetObj = obj;
			ui.transform.position = obj.transform.position;
			var pos = ui.transform.localPosition;
			pos.x += -75;
			pos.y += 22;
			ui.transform.localPosition = pos;
			ui.showAndSetText(text);
		}
		else
		{
			var ui = this.ui.getUI<TipUI>();
			ui.hide();
		}
	}
	
	void connectToRoom()
	{
		if(selectedSlot != null)
		{
			var info = selectedSlot.roomInfo;
			
			// The room's name, size and round count are copied into the lobby before joining so
			// the room screen can show them. Join stays locked until enableJoinButton is called.
			tempRoomInfo = info;
			lobby.roomName = info.name;
			lobby.playerCount = info.playerCountMax;
			lobby.roundCount = info.roundCount;
			
			lobby.joinMatch(info);
			setButtonEnabled(joinBtn, false);
			isWaitJoinResult = true;
		}
	}
	
	
	/// <summary>
	/// 0 sets the indicator red, 1 green and 2 yellow; any other value leaves its color as it was.
	/// start begins in the yellow state.
	/// </summary>
	public void showNoFacilitatorWarning(int state)
	{
		// 状态红灯
		if(state == 0)
		{
			noFacilitator.color = new Color(1, 0, 0, 0.6f);
		}
		
		// 状态绿灯
		if(state == 1)
		{
			noFacilitator.color = new Color(0, 1, 0, 0.6f);
		}
		
		// 状态黄灯
		if(state == 2)
		{
			noFacilitator.color = new Color(1, 0.8f, 0, 0.6f);
		}
	}
	
	public void enableJoinButton()
	{
		isWaitJoinResult = false;
	}
	
	protected override void onShow()
	{
		base.onShow();
		if(!string.IsNullOrEmpty(myApp.playerAccount.userName))
		{
			roomNameInput.text = string.Format(getStr("ui_login_defaultRoomName"), myApp.playerAccount.userName);
		}
		else
		{
			roomNameInput.text = getStr("ui_login_noUsernameRoom");
		}
		setButtonEnabled(createRoomBtn, true);
		ui.getUI<MenuUI>().onReturnClick = ()=>{
			onReturnClick();
		};
	}
	
	protected override void onHide()
	{
		base.onHide();
		var ui = this.ui.getUI<CreateRoomUI>();
		ui.hide();
	}
	
	void onReturnClick()
	{
		// Stops matchmaking before going back to the lobby page.
		net.StopMatchMaker();
		ui.switchPage(UIManager.Page.Lobby);
	}
	
	[HideInInspector]
	public UnityEngine.UI.Text ipText;
	[HideInInspector]
	public UnityEngine.UI.InputField portField;

	public UILabel warningText;

	public GameObject createRoomBtn;
	public GameObject refreshBtn;
	public GameObject joinBtn;
	public GameObject joinTip;

	public RoomInfoSlot roomInfoSlotPrefab;
	public UIGrid roomInfoContainer;
	RoomInfoSlot[] roomInfoSlotArr = new RoomInfoSlot[0];
	RoomInfoSlot selectedSlot;
	
	public UIInput roomNameInput;
	public ArrowField memberArrowField;
	public ArrowField roundArrowField;
	public ArrowField robotArrowField;
	
	LobbyModule lobby;
	public bool isRefeshing;
	
	public RoomInfo tempRoomInfo;
	
	bool isWaitJoinResult;
	
	public UIScrollBar scrollBar;
	
	public UILabel noFacilitator;
}
