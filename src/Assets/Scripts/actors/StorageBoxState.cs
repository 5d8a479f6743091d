/// <summary>
/// Three box states, with Unopen (0) as the default value of an unset field.
/// </summary>
public enum StorageBoxState
{
    Unopen,
    Opened,
    Empty
}
