/// <summary>
/// An empty class that declares no fields, constants or methods.
/// </summary>
public class EquipConst
{
}
