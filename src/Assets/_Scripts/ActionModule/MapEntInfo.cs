/// <summary>
/// Carries one entity placement: data index, grid cell and level.
/// </summary>
public class MapEntInfo
{
    public ushort entIndex;
    public byte x;
    public byte y;
    public byte level;
}
