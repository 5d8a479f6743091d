/// <summary>
/// Three reduction modes numbered 0 to 2, with value as the default.
/// </summary>
public enum CDReduceMode
{
    value,
    maxPercent,
    nowPercent
}
