/// <summary>
/// Three element values numbered 0 to 2, with forest as the default.
/// </summary>
public enum LevelElement
{
    forest,
    ice,
    rock
}
