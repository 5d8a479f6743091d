// 治療文字的類型(同cure的type):一般是hp,吸血/偷取顯示的是額外數值(mp、sp),可以被過濾
public static class Heal
{
    /// <summary>
    /// Byte type tags from 0 to 2 for heal text.
    /// </summary>
    public const byte NORMAL_TYPE = 0;
    public const byte VAMP_TYPE = 1;
    public const byte STEAL_TYPE = 2;
}
