/*
 * Base for networked modules, adding an overridable, empty scene-switch hook.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetModuleBase : MyNetMonoObject
{   
    public virtual void onSwitchScene()
    {

    }
}
