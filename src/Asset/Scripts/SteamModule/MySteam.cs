/*
 * Starts the Steam API once, passes its success flag to the storage, purchase, user info, web and
 * lobby modules and sets each one up. update then pumps Steam callbacks and ticks every module,
 * but only if initialisation succeeded.
 */
using Steamworks;

public class MySteam {
    public bool isWork;
    public SteamStorage storage = new SteamStorage();
    public SteamPurchase purchase = new SteamPurchase();
    public SteamUserInfo userInfo = new SteamUserInfo();
    public SteamWeb web = new SteamWeb();
    public SteamLobby lobby = new SteamLobby();
    SteamModule[] modules;

    public void setup() {
        isWork = SteamAPI.Init();
        modules = new SteamModule[] { storage, purchase, userInfo, web, lobby };
        foreach(SteamModule module in modules) {
            module.isWork = isWork;
            module.setup();
        }
    }

    public void update() {
        if(!isWork)
            return;
        SteamAPI.RunCallbacks();
        foreach(SteamModule module in modules)
            module.update();
    }
}
