/*
 * Drives the lobby through scripted input lines: Play.Boot and Play.Input feed click, type, key
 * and frames commands to the game and return its printed screen dumps, which the tests search for
 * UI paths and labels. Fixed scripts such as toRooms, createRoom and leaveRoom are concatenated
 * into longer ones, so most tests start from one of them. When a second participant is needed, an
 * OtherGame child process hosts the room, and this process reads it back from the Steam lobby list
 * through selectRoom and lobbyMembers, which both refresh lobby.roomInfoList before reading it.
 * OtherGame.Send waits until the child prints a fresh menu dump, which keeps the two processes in
 * step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LobbyTests
{
    /// <summary>
    /// Reaches the room list from a fresh start: it waits out loading, cancels the warning dialog
    /// and presses main button 1, whose page holds the RoomListUI buttons that the other scripts
    /// click next.
    /// </summary>
    static readonly string[] toRooms = { "frames 120", "click UI/WarningUI/cancelButton", "click UI/MenuUI/mainButtons1" };
    /// <summary>
    /// Read once, when the class is first used; host names, player names and chat prefixes are all
    /// compared against it.
    /// </summary>
    static readonly string me = SteamFriends.GetPersonaName();

    /// <summary>
    /// Builds a script that goes to the room list, opens the create form, types the name, runs the
    /// extra setting lines in the order given and confirms; settings must be input lines too, such
    /// as member arrow clicks.
    /// </summary>
    static string[] createRoom(string name, params string[] settings)
    {
        return toRooms.Concat(new[] { "click UI/RoomListUI/createRoomBtn", "frames 2", "type UI/CreateRoomUI/roomNameInput " + name })
            .Concat(settings).Concat(new[] { "click UI/CreateRoomUI/confirmButton", "frames 30" }).ToArray();
    }

    /// <summary>
    /// Leaves the room and confirms the warning; it is also sent to an OtherGame, so that the other
    /// process's host leaves its room.
    /// </summary>
    static readonly string[] leaveRoom = { "click UI/MenuUI/returnButton", "click UI/WarningUI/confirmButton", "frames 30" };

    static LobbyModule lobby => MyApp.instance.lobbyModule;

    // Refreshes the room list and selects the room of that name (rooms of other tests may be listed beside it).
    static string selectRoom(string name)
    {
        // Refreshing first lets rooms created since the last query appear; the slot is then
        // clicked by its index after '#', so the index has to come from this refreshed list.
        string output = Play.Input("click UI/RoomListUI/refreshBtn", "frames 30");
        int index = lobby.roomInfoList.FindIndex(r => r.name == name);
        // Both dumps are returned together, so callers can assert on the selected room's fields,
        // as the full-room test does with playerCountField.
        return output + Play.Input("click UI/RoomListUI/roomInfoContainer/roomInfoSlotPrefab(Clone)#" + index, "screen");
    }

    // The Steam members of the room of that name, as this process's Steam client lists them.
    static int lobbyMembers(string name)
    {
        // listMatch queries the lobby list again, and the two frames let the answer fill
        // roomInfoList before it is searched.
        lobby.listMatch();
        Play.Input("frames 2");
        // Reads the Steam lobby's member count; after the failed NAT connection the full-room test
        // expects 1, the host alone.
        return lobby.roomInfoList.Find(r => r.name == name).lobbyInfo.steamPlayerCount;
    }

    /// <summary>
    /// Single play with AI level button 1 and player count button 6; the first test checks that
    /// both reach lobby.singleAILevel and lobby.singlePlayerCount.
    /// </summary>
    static readonly string[] startSingle = { "frames 120", "click UI/WarningUI/cancelButton", "click UI/MenuUI/mainButtons0",
        "click UI/SceneModeUI/singleModeBtn", "frames 2", "click UI/SingleCharUI/aiLevelBtn1", "click UI/SingleCharUI/playerCount6",
        "click UI/SingleCharUI/startBtn", "frames 60" };

    [Fact]
    public void SinglePlayerLoadsPlaySceneWithOneHumanAndRobots()
    {
        // The appended screen line makes the output end with a dump of the PlayScene's UI.
        string output = Play.Boot(startSingle.Append("screen").ToArray());
        Assert.DoesNotContain("[error]", output);
        Assert.Equal("PlayScene", SceneManager.GetActiveScene().name);
        // A single match runs a local server that does not listen for remote clients.
        Assert.True(NetworkServer.active && NetworkServer.dontListen);
        Assert.Contains("[InGameChatUI] UI/InGameChatUI", output);
        PlayerInfo[] players = MyApp.instance.myGame.playerInfos;
        Assert.Equal(lobby.singlePlayerCount, players.Length);
        Assert.Equal(6, players.Length);
        // Exactly one human, carrying the Steam persona name; every other player is a robot.
        Assert.Equal(new[] { me }, players.Where(p => !p.isRobot).Select(p => p.userName));
        Assert.Equal(1, lobby.singleAILevel);
    }

    [Fact]
    public void CreateRoomShowsTheHostFirstAndOffersTheSettingsAgain()
    {
        // One left click on the member arrow lowers the room size, which the checks below read as
        // 3 players.
        string output = Play.Boot(createRoom("Dragons", "click UI/CreateRoomUI/memberArrowField/leftButton").Append("screen").ToArray());
        Assert.DoesNotContain("[error]", output);
        Assert.Contains("[RoomCharUI] UI/RoomCharUI", output);
        Assert.Contains("playerSlotContainer/playerSlotPrefab(Clone)/nameText: " + me, output);
        Assert.Contains("playerCountLabel: Players: 3", output);
        Assert.True(lobby.myClientPlayer.isHost);
        lobby.listMatch();
        Play.Input("frames 2");
        // Matched on name and maximum together, because rooms of other tests may be listed beside
        // this one.
        RoomInfo room = lobby.roomInfoList.Find(r => r.name == "Dragons" && r.playerCountMax == 3);
        Assert.Equal(me, room.hostPlayer);
        Assert.Equal(1, room.playerCount);

        // Leaving and opening the create form again shows the last settings: 3 members and the
        // name typed before.
        output = Play.Input(leaveRoom.Concat(new[] { "click UI/RoomListUI/createRoomBtn", "frames 2", "screen" }).ToArray());
        Assert.Contains("memberArrowField/label: 3", output);
        Assert.Equal("Dragons", MyApp.instance.ui.getUI<CreateRoomUI>().roomNameInput.text);
    }

    [Fact]
    public void RoomListShowsTheRoomsOfAnotherProcess()
    {
        // Disposing the child at the end of the using block stops it, even when an assertion
        // fails.
        using (OtherGame host = new OtherGame(createRoom("Listed"))) {
            Play.Boot(toRooms);
            string output = selectRoom("Listed");
            Assert.DoesNotContain("[error]", output);
            Assert.Contains("roomNameField: Listed", output);
            RoomInfoSlot slot = HostApp.find("UI/RoomListUI/roomInfoContainer/roomInfoSlotPrefab(Clone)#"
                + lobby.roomInfoList.FindIndex(r => r.name == "Listed")).GetComponent<RoomInfoSlot>();
            // Slot fields in order: host, room name, members over maximum, round count, progress;
            // the host shows as me, so the child runs under the same Steam user.
            Assert.Equal(new[] { me, "Listed", "1/4", "3", "Waiting" }, new[] { slot.hostPlayerField.text, slot.roomNameField.text,
                slot.playerCountField.text, slot.roundCountField.text, slot.progressField.text });
        }
    }

    [Fact]
    public void JoinedRoomClosesWhenItsHostLeaves()
    {
        using (OtherGame host = new OtherGame(createRoom("Joined"))) {
            Play.Boot(toRooms);
            selectRoom("Joined");
            // Two frames after the join click the waiting panel shows the joining message; 60
            // frames later it must be gone and the room page shown.
            string output = Play.Input("click UI/RoomListUI/joinBtn", "frames 2", "screen");
            Assert.Contains("label: Joining the room...", output);
            output = Play.Input("frames 60", "screen");
            Assert.DoesNotContain("[error]", output);
            Assert.DoesNotContain("[WaitingPanel]", output);
            Assert.Contains("[RoomCharUI] UI/RoomCharUI", output);
            // The joiner is a network client only, and no server runs in this process.
            Assert.True(NetworkClient.active && !NetworkServer.active && lobby.isInRoom);

            // Send returns only once the child has printed its next menu dump, so the host has
            // left before these 90 frames start.
            host.Send(leaveRoom);
            output = Play.Input("frames 90", "screen");
            Assert.Contains("label: The room has been closed.", output);
            Assert.Contains("[RoomListUI] UI/RoomListUI", output);
            Assert.False(lobby.isInRoom);
        }
    }

    [Fact]
    public void JoinIsRefusedWhenFullAndEndsOnCancelOrNatFailure()
    {
        // Two left clicks lower the room to 2 members, and the host adds a robot, so the room is
        // full before this process tries to join.
        using (OtherGame host = new OtherGame(createRoom("Small", "click UI/CreateRoomUI/memberArrowField/leftButton",
                   "click UI/CreateRoomUI/memberArrowField/leftButton").Append("click UI/RoomCharUI/addRobotBtn").ToArray())) {
            Play.Boot(toRooms);
            Assert.Contains("playerCountField: 2/2", selectRoom("Small"));
            string output = Play.Input("click UI/RoomListUI/joinBtn", "frames 30", "screen");
            Assert.Contains("label: The room is full.", output);
            Assert.DoesNotContain("[RoomCharUI]", output);

            // Kicking slot 1, the robot, frees a place; the next join is cancelled from the
            // waiting panel, which must leave no client running.
            host.Send("click UI/RoomCharUI/playerSlotContainer/playerSlotPrefab(Clone)#1/kickBtn", "frames 2");
            selectRoom("Small");
            output = Play.Input("click UI/RoomListUI/joinBtn", "frames 2", "click UI/WaitingPanel/cancelButton", "frames 90", "screen");
            Assert.DoesNotContain("[WaitingPanel]", output);
            Assert.DoesNotContain("[RoomCharUI]", output);
            Assert.False(NetworkClient.active);

            // The variable is set only around this join, so it alone sees a failed NAT
            // punchthrough; finally clears it even if Input throws, and OtherGame removes it from
            // the child's environment anyway.
            Environment.SetEnvironmentVariable("NAT_PUNCH", "ID_NAT_PUNCHTHROUGH_FAILED");
            try {
                output = Play.Input("click UI/RoomListUI/joinBtn", "frames 90", "screen");
            } finally {
                Environment.SetEnvironmentVariable("NAT_PUNCH", null);
            }
            Assert.Contains("label: Could not connect to the host.", output);
            Assert.DoesNotContain("[RoomCharUI]", output);
            Assert.Equal(1, lobbyMembers("Small"));
        }
    }

    [Fact]
    public void HostReadiesAddsAndKicksRobotsAndCountsDownToPlayScene()
    {
        Play.Boot(createRoom("Ready"));
        // Two robots are added and the one in slot 1 kicked, which leaves a single 'Computer' name
        // and a robot count of 1.
        string output = Play.Input("click UI/RoomCharUI/addRobotBtn", "click UI/RoomCharUI/addRobotBtn", "frames 2",
            "click UI/RoomCharUI/playerSlotContainer/playerSlotPrefab(Clone)#1/kickBtn", "frames 2", "screen");
        Assert.Single(Regex.Matches(output, "nameText: Computer"));
        Assert.Equal(1, lobby.robotCount);

        // Once the host is ready the Ready label is gone and the force-start button shows Start.
        output = Play.Input("click UI/RoomCharUI/confirmButton", "frames 2", "screen");
        Assert.True(lobby.myClientPlayer.isReady);
        Assert.DoesNotContain("confirmButton/Label: Ready", output);
        Assert.Contains("forceStartBtn/Label: Start", output);

        // Two dumps 60 frames apart catch the countdown at 3 and then at 2; 190 more frames finish
        // it and load PlayScene.
        output = Play.Input("click UI/RoomCharUI/forceStartBtn", "frames 2", "screen", "frames 60", "screen");
        Assert.Contains("label: Starting in 3", output);
        Assert.Contains("label: Starting in 2", output);
        Play.Input("frames 190");
        Assert.Equal("PlayScene", SceneManager.GetActiveScene().name);
        // Player order in the match: the human host first, then the robot.
        Assert.Equal(new[] { false, true }, MyApp.instance.myGame.playerInfos.Select(p => p.isRobot));
    }

    [Fact]
    public void ChatSendsTypedLinesButNotEmptyOnes()
    {
        Play.Boot(createRoom("Chat"));
        // Return focuses the room's chat field.
        Play.Input("key Return");
        InputField field = MyApp.instance.ui.getUI<RoomCharUI>().inputField;
        Assert.Same(field.gameObject, EventSystem.current.currentSelectedGameObject);
        // A line of spaces is typed second: only the first line reaches the chat content and the
        // line list, and the field ends empty.
        string output = Play.Input("type UI/RoomCharUI/inputField hello there", "type UI/RoomCharUI/inputField    ", "screen");
        Assert.Contains("chatContent: " + me + " : hello there\n", output.Replace("\r", ""));
        // The room's lines are also held in the in-game chat UI's line list.
        Assert.Equal(new[] { me + " : hello there" }, MyApp.instance.ui.getUI<InGameChatUI>().textList.lines);
        Assert.Equal("", field.text);
    }

    [Fact]
    public void MatchChatTakesEnterAndShowsTheLine()
    {
        Play.Boot(startSingle);
        Play.Input("key Return");
        // In a match, Return focuses the in-game chat field.
        Assert.Same(MyApp.instance.ui.getUI<InGameChatUI>().inputField.gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.Contains("textList: " + me + " : gl hf", Play.Input("type UI/InGameChatUI/inputField gl hf", "screen"));
        // A line with an emoji goes out too, and its Chinese characters bring up the IME warning.
        string output = Play.Input("key Return", "type UI/InGameChatUI/inputField \U0001F600 \u4F60\u597D", "frames 20", "screen");
        Assert.Contains(me + " : \U0001F600 \u4F60\u597D", output);
        Assert.True(MyApp.instance.ui.getUI<InGameChatUI>().imeWarning.activeSelf);
    }

    [Fact]
    public void RoomRulesWarnAndFilter()
    {
        // Two left clicks lower the room to 2 members, so of the two robots added only one fits,
        // and the second add shows the full warning.
        Play.Boot(createRoom("Rules", "click UI/CreateRoomUI/memberArrowField/leftButton", "click UI/CreateRoomUI/memberArrowField/leftButton"));
        string output = Play.Input("click UI/RoomCharUI/addRobotBtn", "click UI/RoomCharUI/addRobotBtn", "frames 2", "screen");
        Assert.Equal(1, lobby.robotCount);
        Assert.Contains("label: The room is full.", output);

        // systemSay puts the line straight into the chat text, with no input needed.
        lobby.systemSay("Nobody escaped.");
        Assert.Contains("Nobody escaped.", lobby.chatString.ToString());

        // Leaving as host stops the server, leaves the room and clears the robot count.
        output = Play.Input(leaveRoom.Append("screen").ToArray());
        Assert.Contains("[RoomListUI] UI/RoomListUI", output);
        Assert.False(NetworkServer.active || lobby.isInRoom);
        Assert.Equal(0, lobby.robotCount);

        // Builds a Steam lobby entry from a name, a player count, a version and a lobby id; every
        // other field is fixed.
        Func<string, int, string, ulong, SteamLobbyInfo> room = (name, players, version, id) => new SteamLobbyInfo {
            LobbyID = new CSteamID(id), name = name, hostPlayer = me, playerCount = players, steamPlayerCount = players,
            playerCountMax = 4, version = version, publicIP = "127.0.0.1" };
        // Id 4 is marked closed, so of the four entries only 'open' is kept: 'empty' has no
        // players, 'old' has another version and 'closed' is in closedRoomList.
        lobby.closedRoomList.Add(4);
        MyApp.instance.steam.lobby.onGetLobbyList(new[] { room("open", 1, MyApp.instance.gameVersion, 1), room("empty", 0, MyApp.instance.gameVersion, 2),
            room("old", 1, "0.0.1", 3), room("closed", 1, MyApp.instance.gameVersion, 4) });
        Assert.Equal(new[] { "open" }, lobby.roomInfoList.Select(r => r.name));
    }
}

// A second process of the game started beside the test's, as `dotnet Host.dll` with its own home, fed input lines.
sealed class OtherGame : IDisposable
{
    /// <summary>
    /// Started by the constructor and stopped by Dispose.
    /// </summary>
    readonly Process process;
    /// <summary>
    /// Everything the child has printed; the output reader appends to it on another thread, so each
    /// access locks it.
    /// </summary>
    readonly StringBuilder output = new StringBuilder();

    public OtherGame(params string[] lines)
    {
        // Runs Host.dll from the test's output directory through dotnet, with the path quoted so
        // that spaces survive; redirecting stdin and stdout requires UseShellExecute to be off.
        ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"") {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        // A new temporary directory as HOME keeps the child's saved files apart from this
        // process's, such as the cloud.dat file that MenuTests looks for under HOME.
        info.Environment["HOME"] = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"))).FullName;
        // The child never inherits a NAT_PUNCH value set by a test in this process.
        info.Environment.Remove("NAT_PUNCH");
        process = Process.Start(info);
        // The handler is attached before BeginOutputReadLine so no line is missed; a null Data at
        // the end of the stream appends an empty line.
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        // The constructor returns only once the child has run the starting lines.
        Send(lines);
    }

    // Sends the lines and waits until the game has run them: it answers the `screen` that closes them.
    public string Send(params string[] lines)
    {
        // Menu dumps counted before sending; the appended screen line makes the child print one
        // more, and that ends the wait.
        int screens = count();
        foreach (string line in lines.Append("screen")) {
            process.StandardInput.WriteLine(line);
        }
        process.StandardInput.Flush();
        Stopwatch watch = Stopwatch.StartNew();
        // Polls every 50 ms and stops after 60 seconds or when the child exits; either way it
        // returns the whole output so far, without failing.
        while (count() == screens && watch.Elapsed.TotalSeconds < 60 && !process.HasExited) {
            System.Threading.Thread.Sleep(50);
        }
        lock (output) {
            return output.ToString();
        }
    }

    int count()
    {
        lock (output) {
            // Counts lines that begin with [MenuUI]; Multiline lets ^ match at the start of every
            // line, not only at the start of the text.
            return Regex.Matches(output.ToString(), @"^\[MenuUI\]", RegexOptions.Multiline).Count;
        }
    }

    public void Dispose()
    {
        // Asks the child to quit and kills it if it is still running after ten seconds.
        process.StandardInput.WriteLine("quit");
        if (!process.WaitForExit(10000)) {
            process.Kill();
        }
        process.Dispose();
    }
}
