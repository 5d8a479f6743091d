/*
 * Drives the in-game options drop-down. The open button toggles a container whose Y scale tweens
 * between 0 and 1, and a right click outside the UI closes it. The sliders write music and sound
 * volume straight into soundMod, and the volume is saved only on close, if a slider moved. The
 * exit button opens a WarningUI confirmation whose callback leaves the room and returns to the
 * lobby.
 */
using UnityEngine;
using UnityEngine.Events;
using System;




public class InGameOptionUI : MyPanel {



	public GameObject openButton;
	public GameObject container;
	public UISlider musicSlider;
	public UISlider soundSlider;
	public GameObject exitButton;
	private bool isOpen;
	private bool doSaveVolume;

	protected override void start() {
		base.start();
		this.getEvent(this.openButton).onClick = new UIEventListener.VoidDelegate(this.onOpenButtonClick);
		this.getEvent(this.exitButton).onClick = new UIEventListener.VoidDelegate(this.onExitClick);
		// The container starts collapsed, which matches isOpen being false.
		this.container.transform.localScale = new Vector3(1f, 0f, 1f);
	}

	protected override void update() {
		base.update();
		if (!MyInput.isPointerOverGameObject() && Input.GetKeyDown(KeyCode.Mouse1) && this.isOpen) {
			this.showContent(false);
		}
	}

	private void onOpenButtonClick(GameObject obj) {
		this.showContent(!this.isOpen);
	}

	public void showContent(bool b) {
		// Calling with the current state does nothing, so closing twice does not save the volume
		// twice.
		if (this.isOpen != b) {
			this.isOpen = b;
			if (this.isOpen) {
				TweenScale.Begin(this.container, 0.1f, Vector3.one);
				this.musicSlider.sliderValue = this.soundMod.musicVolume;
				this.musicSlider.onValueChange = new UISlider.OnValueChange(this.onMusicVolumeChange);
				this.soundSlider.sliderValue = this.soundMod.soundVolume;
				this.soundSlider.onValueChange = new UISlider.OnValueChange(this.onSoundVolumeChange);
			}
			else {
				TweenScale.Begin(this.container, 0.1f, new Vector3(1f, 0f, 1f));
				if (this.doSaveVolume) {
					this.soundMod.saveVolume();
					this.doSaveVolume = false;
				}
			}
		}
	}

	private void onMusicVolumeChange(float value) {
		this.soundMod.musicVolume = value;
		this.doSaveVolume = true;
	}

	private void onSoundVolumeChange(float value) {
		this.soundMod.soundVolume = value;
		this.doSaveVolume = true;
	}

	private void onExitClick(GameObject obj) {
		WarningUI warningUI = this.ui.getUI<WarningUI>();
		string str = getStr("ui_warning_exitCheck");
		warningUI.set(str, 1, new Action<bool>(this.checkExit));
		warningUI.show();
		this.ui.getUI<StoreUI>().hide();
	}

	private void checkExit(bool result) {
		if (result) {
			// A confirmed exit closes the room before calling backToLobby, then restores the menu
			// music and clears the store and BlackMask.
			this.myApp.lobbyModule.closeRoom();
			this.myApp.lobbyModule.backToLobby();
			this.soundMod.playMusic("music_menu", 1f);
			this.ui.getUI<StoreUI>().hide();
			this.ui.getUI<BlackMask>("BlackMask").clear();
		}
	}
}
