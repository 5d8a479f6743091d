/// <summary>
/// Three follow patterns, with None (0) as the default value.
/// </summary>
public enum MinionFollowPattern
{
    None,
    Forward,
    Rotate,
}
