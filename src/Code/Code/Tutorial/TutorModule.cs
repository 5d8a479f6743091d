/*
 * Decides at startup whether to offer the tutorial, keeping an isFirstGame flag in the save module
 * with a default of true. 0.4 seconds after start it switches to page 10 or 14, sets up the
 * username, and asks about the tutorial if the flag is set. Declining clears the flag and saves
 * it, and checkPlayTutor2 offers the solo robot tutorial in the same way.
 */
using UnityEngine;

public class TutorModule : ModuleBase
{
    public bool isFirstGame;

    /// <summary>
    /// Compared with a strict less-than against player level, so level 7 is under 8 but level 8 is
    /// not.
    /// </summary>
    public static int teachTipLimitLevel = 8;
    public static int bossTeachTipLimitLevel = 20;
    public static float teachTipLimitSP = 20;

    protected override void start()
    {
        base.start();
        // Reads true when nothing has been saved yet, so a fresh install counts as a first game.
        this.isFirstGame = this.myApp.saveModule.read<bool>("isFirstGame", true);
        this.invoke(this.inUI, 0.4f);
    }

    public bool underBossTipLimitLevel()
    {
        return this.myApp.playerAccount.playerLevel < TutorModule.bossTeachTipLimitLevel;
    }

    public bool underTipLimitLevel()
    {
        return this.myApp.playerAccount.playerLevel < TutorModule.teachTipLimitLevel;
    }

    public void _save()
    {
        this.myApp.saveModule.write("isFirstGame", this.isFirstGame);
    }

    private void inUI()
    {
        if (this.isFirstGame)
            this.ui.switchPage(10);
        else
            this.ui.switchPage(14);

        var menuUI = this.ui.getUI<MenuUI>();
        menuUI.setupUsername();

        this.checkIsFirstGame();
    }

    /// <summary>
    /// Repeats the first-game prompt after the username has been set.
    /// </summary>
    public void onSetUsernameDone()
    {
        this.checkIsFirstGame();
    }

    private void checkIsFirstGame()
    {
        if (this.isFirstGame)
        {
            var warning = this.ui.getUI<WarningUI>();
            warning.set(this.getStr("ui_warning_askTutor"),
                1, (result) =>
            {
                if (result)
                {
                    this.myApp.lobbyModule.startSingleMode(GameMode.tutor);
                }
                else
                {
                    this.isFirstGame = false;
                    this._save();
                }
            });
            warning.show();
        }
    }

    public void checkPlayTutor2()
    {
        var warning = this.ui.getUI<WarningUI>();
        warning.set(this.getStr("ui_warning_askPlayWithComp"),
            1, (result) =>
        {
            if (result)
            {
                // Sets the lobby's lastPage to 10 before the solo robot tutorial starts.
                this.myApp.lobbyModule.lastPage = 10;
                this.myApp.lobbyModule.startSingleMode(GameMode.tutorSoloRobot);
            }
            else
            {
                this.isFirstGame = false;
                this._save();
            }
        });
        warning.show();
    }
}
