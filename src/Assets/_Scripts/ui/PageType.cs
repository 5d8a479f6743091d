/// <summary>
/// A second set of names for PageConst page ids. Each constant equals the PageConst one it copies,
/// so either name gives the same value, switch labels included.
/// </summary>
public class PageType
{
    public const int SCENE_MODE = PageConst.SINGLE;
    public const int SCENE_MODE2 = PageConst.MULTI;
    public const int HERO_UI = PageConst.HEROS;
    public const int ROOM_LIST = PageConst.MULTI_ROOMLIST;
    public const int MULTI_CHAR = PageConst.MULTI_MATCH_CHAR;
    public const int ROOM_CHAR = PageConst.MULTI_ROOM_CHAR;
    public const int HOTKEY = PageConst.OPTION_EMOTION;
    public const int KEYSET = PageConst.OPTION_KEYSET;
    public const int OPTION = PageConst.OPTION_SYSTEM;
    public const int ITEM_COLLECT = PageConst.COLLECT_EQUIP;
    public const int LETTER_COLLECT = PageConst.COLLECT_SCROLL;
    public const int MEDAL_COLLECT = PageConst.COLLECT_MEDAL;
    public const int SINGLE_CHAR = PageConst.SINGLE_CHAR;
}
