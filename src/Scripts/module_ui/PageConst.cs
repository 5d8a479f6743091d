/// <summary>
/// Integer page ids from 0 to 23 that are passed to UIManager.switchPage. IN_GAME selects the
/// in-game layout, and any other value is forwarded to MenuUI.switchPage; UIManager.Page gives
/// aliases for two of them.
/// </summary>
public class PageConst
{
    public const int LOGIN = 0;
    public const int ROOM = 1;
    public const int CHAR = 2;
    public const int SCROLL = 3;
    public const int EQUIP = 4;
    public const int EMOTION = 5;
    public const int MEDAL = 6;
    public const int OPTION = 7;

    public const int LOBBY = 8;
    public const int IN_GAME = 9;
    public const int SINGLE = 10;
    public const int MULTI = 11;
    public const int HEROS = 12;
    public const int MEDALS = 13;


    public const int MULTI_ROOMLIST = 14;
    public const int MULTI_MATCH_CHAR = 15;
    public const int MULTI_ROOM_CHAR = 16;

    public const int OPTION_EMOTION = 17;
    public const int OPTION_KEYSET = 18;
    public const int OPTION_SYSTEM = 19;

    public const int COLLECT_EQUIP = 20;
    public const int COLLECT_SCROLL = 21;
    public const int COLLECT_MEDAL = 22;

    public const int SINGLE_CHAR = 23;
    

}
