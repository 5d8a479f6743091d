/// <summary>
/// Base for non-networked modules, adding an overridable scene-switch hook.
/// </summary>
public class ModuleBase : MyMonoObject
{
    public virtual void onSwitchScene()
    {

    }
}
