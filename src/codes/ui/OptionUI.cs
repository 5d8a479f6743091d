/*
 * Options panel that lists the display's resolutions and applies a chosen size or a full-screen
 * toggle straight away. It also edits music and sound volume. Volume changes only set
 * doSaveVolume; saveVolume runs once when the panel hides, and only if a slider moved.
 */
using UnityEngine;

public class OptionUI : MyPanel
{
    public OComp titlePrefab;
    public OCKeySet keySetPrefab;
    public OCKeySet[] keySetArr;

    public UIPopupList screenSizeList;
    public SwitchButton fullScreenBtn;
    public UISlider musicSlider;
    public UISlider soundSlider;

    private bool doSaveVolume;
    protected override void start()
    {
        base.start();

        // Entries use the form "width x height". Sizes repeated at other refresh rates appear more
        // than once, and the entry matching the current screen size is preselected.
        screenSizeList.items.Clear();
        Resolution[] resolutions = Screen.resolutions;
        foreach (Resolution r in resolutions)
        {
            string str = r.width + " x " + r.height;
            screenSizeList.items.Add(str);
            if (r.width == Screen.width && r.height == Screen.height)
            {
                screenSizeList.selection = str;
            }
        }
        // The handler is attached only after filling, so building the list does not go through
        // onScreenSizeChange.
        screenSizeList.onSelectionChange = onScreenSizeChange;
        fullScreenBtn.isOn = Screen.fullScreen;
        getEvent(fullScreenBtn).onClick = onFullScreenClick;

        // Each slider gets its stored value before its handler is attached, so that initial
        // assignment never sets doSaveVolume.
        invoke(() =>
        {
            musicSlider.sliderValue = soundMod.musicVolume;
            musicSlider.onValueChange = onMusicVolumeChange;

            soundSlider.sliderValue = soundMod.soundVolume;
            soundSlider.onValueChange = onSoundVolumeChange;
        }, 0.4f);


    }

    void onScreenSizeChange(string item)
    {
        Resolution[] resolutions = Screen.resolutions;
        foreach (Resolution r in resolutions)
        {

            string str = r.width + " x " + r.height;
            // Matches by the same text format; every matching mode calls SetResolution and keeps
            // the current full-screen state.
            if (str == item)
            {
                Screen.SetResolution(r.width, r.height, Screen.fullScreen);
            }
        }
    }

    void onFullScreenClick(GameObject obj)
    {

        // Toggles from the actual screen state rather than the button's, then syncs the button to
        // it.
        bool isOn = !Screen.fullScreen;
        Screen.SetResolution(Screen.width, Screen.height, isOn);
        fullScreenBtn.isOn = isOn;
    }

    void onMusicVolumeChange(float value)
    {
        soundMod.musicVolume = value;
        doSaveVolume = true;
    }

    void onSoundVolumeChange(float value)
    {
        soundMod.soundVolume = value;
        doSaveVolume = true;
    }

    protected override void onHide()
    {
        base.onHide();
        if (doSaveVolume)
        {
            soundMod.saveVolume();
            doSaveVolume = false;
        }
    }

}
