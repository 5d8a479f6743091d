/// <summary>
/// Two kinds, Jellyfish (0) and Mouse (1).
/// </summary>
public enum JellyType
{
    Jellyfish,
    Mouse
}
