/// <summary>
/// Runs the pre-game handshake of a networked match. The server builds one prepare state per
/// connection and a PlayerInfo array with humans first and robots after. Each client sends its pro
/// flag, level, hero, skin and bought heroes once its client player exists. When every connected
/// state has reported, the server picks missing heroes, creates and spawns one entity per
/// PlayerInfo, and sends the infos to all clients by RPC. Each client applies them and replies
/// prepare-done, and a second full round starts the game. allDone clears the flags on success, so
/// both rounds reuse them.
/// </summary>
public class PrepareModule : NetModuleBase {
    /// <summary>
    /// Used in tutorSoloRobot mode: the robot count is this array's length, and the robot at
    /// playerInfos index i gets robotHeroIndex[i - 1]. For example, i = 1 gives hero 1 and i = 2
    /// gives hero 2, which assumes one human at index 0.
    /// </summary>
    static private int[] robotHeroIndex = { 1, 2 };
    /// <summary>
    /// Server copy of net.connList taken in prepareGame. Position i pairs with playerInfos[i] and
    /// netPlayerStates[i].
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.Networking.NetworkConnection> connList;
    private PlayerInfo[] playerInfos;
    private int selfPlayerInfoIndex;
    /// <summary>
    /// Server record for one connection, keyed by connectionId in clientIndex. Sorting orders it by
    /// unlocked hero count, smallest first, so players with fewer choices pick heroes first in
    /// findBestHeroIndex.
    /// </summary>
    private class NetPlayerPrepareState
          : System.IComparable<PrepareModule.NetPlayerPrepareState> {
        public int clientIndex;
        public bool prepareState;
        public int heroIndex;
        public int skinIndex;
        public byte level;
        public bool isPro;
        public bool isDisconnected;
        public System.Collections.Generic.List<int> unlockHeroList
              = new System.Collections.Generic.List<int>();

        public int CompareTo(PrepareModule.NetPlayerPrepareState other)
        {
            return unlockHeroList.Count.CompareTo(other.unlockHeroList.Count);
        }
    }

    private PrepareModule.NetPlayerPrepareState[] netPlayerStates;

    /// <summary>
    /// Linear search by connection id. Returns null when no state matches.
    /// </summary>
    private PrepareModule.NetPlayerPrepareState getNetPlayerState(int p)
    {
        var arr = netPlayerStates;

        foreach (var state in arr) {
            if (state.clientIndex == p) {
                return state;
            }
        }

        return null;
    }

    /// <summary>
    /// True when every state not marked disconnected has prepareState set, and an empty array also
    /// gives true. A true result also resets every flag to false, so each read has a side effect
    /// and should happen once per incoming message.
    /// </summary>
    private bool allDone {
        get
        {
            var all = true;

            foreach (var state in netPlayerStates) {
                if (state.isDisconnected) {
                    continue;
                }

                if (!state.prepareState) {
                    all = false;
                }
            }

            if (all) {
                foreach (var state in netPlayerStates) {
                    state.prepareState = false;
                }
            }

            return all;
        }
    }

    public void singlePlayer()
    {

    }

    protected override void start()
    {
        base.start();
        // Only the server builds states and player slots.
        if (isServer) {
            prepareGame();
        }

        // The client player may already exist; otherwise this waits for the event.
        if (net.clinetPlayer != null) {
            onSetClientPlayer();
        } else {
            net.onSetClientPlayer += onSetClientPlayer;
        }
    }

    /// <summary>
    /// A negative heroIndex means no hero is chosen, so the skin stays 0. canHeros holds only
    /// bought heroes: hasBuyHero {false, true, false, true} gives {1, 3}. The server adds free and
    /// pro unlocks itself.
    /// </summary>
    private void onSetClientPlayer()
    {
        var isPro = myApp.isPro;
        // The byte cast keeps only the low 8 bits, so level 300 becomes 44.
        var level = (byte)myApp.playerAccount.playerLevel;
        var heroIndex = myApp.playerAccount.heroIndex;
        var skinIndex = 0;
        if (heroIndex >= 0) {
            skinIndex = myApp.playerAccount.heroSkinArr[heroIndex];
        }

        var canHeros = new System.Collections.Generic.List<byte>();
        for (int i = 0; i < myApp.purchaseModule.hasBuyHero.Length; i++) {
            if (myApp.purchaseModule.hasBuyHero[i]) {
                canHeros.Add((byte)i);
            }
        }

        net.clinetPlayer.sendPrepareInfo(isPro, level, heroIndex, canHeros.ToArray(), skinIndex);

        net.onSetClientPlayer -= onSetClientPlayer;

        // 대전 방의 정보를 이미 알고 있는데 싱글 또는 튜토리얼 시작시 대전 방 정보를 초기화
        myApp.lobbyModule.setReady(false);
        myApp.lobbyModule.isInFinalPage = false;
        net.onSetClientPlayer -= onSetClientPlayer;
    }

    public void prepareGame()
    {
        this.connList = net.connList;
        // Fresh states start not ready, one per connection in connList order.
        this.netPlayerStates = new NetPlayerPrepareState[this.connList.Count];

        for (var i = 0; i < this.netPlayerStates.Length; i++) {
            this.netPlayerStates[i] = new NetPlayerPrepareState();
            this.netPlayerStates[i].clientIndex = this.connList[i].connectionId;
            this.netPlayerStates[i].prepareState = false;
        }

        // Robot count by mode: tutor 1, tutorSoloRobot 2, single singlePlayerCount minus 1 (4
        // gives 3 robots), otherwise the lobby setting.
        var robotCount = myApp.lobbyModule.robotCount; // 로봇 갯수
        if (myApp.gameMode == GameMode.tutor) {
            robotCount = 1;
        } else if (
            myApp.gameMode == GameMode.tutorSoloRobot
        ) {
            robotCount = robotHeroIndex.Length;
        } else if (myApp.gameMode == GameMode.single) {
            robotCount = myApp.lobbyModule.singlePlayerCount - 1;
        }

        // Example: 2 connections and 3 robots give 5 infos; indexes 0 and 1 are humans and 2 to 4
        // are robots.
        this.playerInfos = new PlayerInfo[this.connList.Count + robotCount];

        for (var i = 0; i < this.playerInfos.Length; i++) {

            this.playerInfos[i] = new PlayerInfo();
            this.playerInfos[i].index = (byte)i;

            if (i < this.connList.Count) {
                this.playerInfos[i].clientIndex = this.connList[i].connectionId;

                var clientPlayer =
                    myApp.lobbyModule.getClientPlayer(this.connList[i].connectionId);
                this.playerInfos[i].userName = clientPlayer.userName;
            } else {
                this.playerInfos[i].isRobot = true;
                // -1 marks the robot as unassigned, so findRobotHeroIndex does not exclude it.
                this.playerInfos[i].heroIndex = -1;
            }
        }
    }


    /// <summary>
    /// Expects conn to be one of the connections recorded in prepareGame, since its state is used
    /// without a null check.
    /// </summary>
    public void onCollectPrepareInfo(bool isPro, byte level,
            int heroIndex, byte[] ownHeros,
            int skinIndex, UnityEngine.Networking.NetworkConnection conn)
    {
        var prepareState = this.getNetPlayerState(conn.connectionId);
        prepareState.prepareState = true;
        prepareState.skinIndex = skinIndex;
        prepareState.level = level;
        prepareState.heroIndex = heroIndex;
        prepareState.isPro = isPro;

        // Hero i is unlocked if it is free, the client is pro (which unlocks all), or i appears in
        // ownHeros. For example, with ownHeros {1, 3} and only hero 0 free, the unlock list is {0,
        // 1, 3}.
        for (int i = 0; i < data.heroDataContainer.dataArr.Length; i++) {
            var heroData = data.heroDataContainer.dataArr[i];

            var isPurchased = false;
            if (myApp.versionCheck.isFreeHero[i]) {
                isPurchased = true;
            }

            if (isPro) {
                isPurchased = true;
            }

            if (ownHeros != null) {
                for (int j = 0; j < ownHeros.Length; j++) {
                    if (ownHeros[j] == i) {
                        isPurchased = true;
                        break;
                    }
                }
            }

            if (isPurchased) {
                prepareState.unlockHeroList.Add(i);
            }
        }

        // Only the last reporting client triggers setup; the flags are now cleared for the
        // prepare-done round.
        if (allDone) {
            this.findBestHeroIndex();

            for (int i = 0; i < this.playerInfos.Length; i++) {
                // Created without spawning so it can be configured and then spawned with client
                // authority.
                var entity = myGame.entityFactory.create(
                        data.heroKindID, Map.CENTER, spawn: false) as Player;

                // Human slots find their state; robot slots are looked up by their default
                // clientIndex, and level is copied only when a state is found.
                var statu = this.getNetPlayerState(this.playerInfos[i].clientIndex);

                if (statu != null) {
                    this.playerInfos[i].level = statu.level;
                }

                entity.playerResults = new RoundResult();


                entity.isRobot = this.playerInfos[i].isRobot;

                int actorIndex = 0;
                if (!this.playerInfos[i].isRobot) {
                    // A human's entity is owned by that human's connection.
                    UnityEngine.Networking.NetworkServer.SpawnWithClientAuthority(
                            entity.gameObject, this.connList[i]);
                    // In the tutorial modes the first human is forced to hero 0, whatever was
                    // chosen.
                    if (i == 0 &&
                        (myApp.gameMode == GameMode.tutor ||
                         myApp.gameMode == GameMode.tutorSoloRobot)) {
                        actorIndex = 0;
                    }else{
                        actorIndex = statu.heroIndex;
                    }

                    this.playerInfos[i].skinIndex = statu.skinIndex;
                } else {
                    // Robots are owned by the first connection, so that client drives them.
                    UnityEngine.Networking.NetworkServer.SpawnWithClientAuthority(
                            entity.gameObject, this.connList[0]);

                    if (myApp.gameMode == GameMode.tutor) {
                        actorIndex = 0;
                    } else if (myApp.gameMode == GameMode.tutorSoloRobot) {
                        actorIndex = robotHeroIndex[i - 1];
                    } else {
                        // Humans precede robots in playerInfos, so by now every human and earlier
                        // robot has a hero, and this robot avoids them.
                        actorIndex = this.findRobotHeroIndex();
                    }
                }

                myGame.entityFactory.setupCustomValue(
                        entity, data.heroKindID, 0);

                this.playerInfos[i].ent = entity;
                this.playerInfos[i].ent.playerInfo = this.playerInfos[i];
                this.playerInfos[i].heroIndex = actorIndex;

                // Robot names are left empty here; each client fills them in Rpc_setupPlayerInfos.
                if (playerInfos[i].isRobot) {
                    var heroData = data.heroDataContainer.dataArr[actorIndex];
                    if (myApp.gameMode == GameMode.tutor) {
                        this.playerInfos[i].userName = string.Empty;
                    } else {
                        this.playerInfos[i].userName = string.Empty;
                    }
                }

                entity.setHeroIndex((byte)actorIndex);
            }

            this.Rpc_setupPlayerInfos(this.playerInfos);
        }
    }

    /// <summary>
    /// Runs on every client. The non-robot entity this client has authority over becomes the local
    /// player, and robots are named by their localized hero name. The client then reports
    /// prepare-done, which the server counts in the second round.
    /// </summary>
    [UnityEngine.Networking.ClientRpc]
    private void Rpc_setupPlayerInfos(PlayerInfo[] playerInfos)
    {
        myGame.playerInfos = playerInfos;
        for (int i = 0; i < playerInfos.Length; i++) {
            var playerinfo = playerInfos[i];
            playerinfo.ent.playerInfo = playerinfo;
            playerinfo.ent.playerIndex = playerinfo.index;

            if (playerinfo.ent.hasAuthority && !playerinfo.isRobot) {
                playerinfo.isSelf = true;
                myGame.player = playerInfos[i].ent;
            }

            if (playerinfo.isRobot) {
                HeroData heroData = data.heroDataContainer.dataArr[playerinfo.heroIndex];
                playerinfo.userName = getStr(heroData.hero.ToString());
            }
        }

        myGame.refreshPlayerCount();

        net.clinetPlayer.sendPrepareDone();
    }

    /// <summary>
    /// Second round: when every connected client has applied the player infos, the game starts on
    /// all clients.
    /// </summary>
    public void onCollectPrepareDone(UnityEngine.Networking.NetworkConnection conn)
    {
        var statu = this.getNetPlayerState(conn.connectionId);

        statu.prepareState = true;

        if (allDone) {

            this.Rpc_gameStart();
        }
    }

    [UnityEngine.Networking.ClientRpc]
    private void Rpc_gameStart()
    {
        myGame.gameStart();
    }

    /// <summary>
    /// Sorts a copy so netPlayerStates keeps its order. For each player without a hero, it makes up
    /// to 20 random picks from the player's unlock list until one matches no state's heroIndex. If
    /// all 20 picks collide, the last one is kept, so two players can share a hero.
    /// </summary>
    private void findBestHeroIndex()
    {
        var arr = new NetPlayerPrepareState[netPlayerStates.Length];
        for (int i = 0; i < arr.Length; i++) {
            arr[i] = netPlayerStates[i];
        }

        System.Array.Sort(arr);

        for (int i = 0; i < arr.Length; i++) {

            var player = arr[i];

            if (player.heroIndex >= 0) {
                continue;
            }

            var heroIndex = 0;

            for (int j = 0; j < 20; j++) {
                var randomIndex = MyUtility.random(
                        0, player.unlockHeroList.Count);

                heroIndex = player.unlockHeroList[randomIndex];

                var alreadyHasHero = false;

                for (int k = 0; k < arr.Length; k++) {
                    if (heroIndex == arr[k].heroIndex) {
                        alreadyHasHero = true;
                        break;
                    }
                }

                if (!alreadyHasHero) {
                    break;
                }
            }

            player.heroIndex = heroIndex;
        }
    }

    /// <summary>
    /// Candidates are all hero indexes minus those already set in playerInfos; one is drawn at
    /// random. When every hero is taken it falls back to 0.
    /// </summary>
    private int findRobotHeroIndex()
    {
        var heroList = new System.Collections.Generic.List<int>();

        var heroDataArr = data.heroDataContainer.dataArr;

        for (int i = 0; i < heroDataArr.Length; i++) {
            heroList.Add(i);
        }

        for (int i = 0; i < this.playerInfos.Length; i++) {
            if (this.playerInfos[i].heroIndex >= 0) {
                heroList.Remove(this.playerInfos[i].heroIndex);
            }
        }

        if (heroList.Count > 0) {
            var randomIndex = MyUtility.random(0, heroList.Count);
            return heroList[randomIndex];
        } else {
            return 0;
        }
    }

    /// <summary>
    /// Before spawning (ent is null), the slot is marked disconnected and robot, so the later spawn
    /// treats it as a robot. After spawning, the existing entity becomes robot-controlled.
    /// </summary>
    public void onPlayerDisconnect(
            UnityEngine.Networking.NetworkConnection conn)
    {
        if (this.playerInfos == null) {
            return;
        }

        for (int i = 0; i < this.playerInfos.Length; i++) {
            if (this.playerInfos[i].clientIndex == conn.connectionId) {
                if (this.playerInfos[i].ent == null) {
                    this.playerInfos[i].isDisconnected = true;
                    this.playerInfos[i].isRobot = true;
                } else {
                    // authority check!
                    var net = this.playerInfos[i].ent.GetComponent<
                        UnityEngine.Networking.NetworkIdentity>();
                    if (net.connectionToClient == null) {
                        net.RemoveClientAuthority(conn);
                    }

                    this.playerInfos[i].ent.isRobot = true;
                }
            }
        }

        // Marking the state disconnected makes allDone skip it, so the remaining clients can still
        // complete both rounds.
        var arr = this.getNetPlayerState(conn.connectionId);
        arr.isDisconnected = true;
    }
}
