// Stand-in for the "Rebindable Input" asset's RebindableInput, RebindableData, RebindableKey and RebindableAxis (written from the
// game's calls): named keys and axes with the game's default KeyCodes, saved in PlayerPrefs.
using System.Collections.Generic;
using UnityEngine;

public class RebindableKey
{
    public string inputName;
    public KeyCode input;
}

public class RebindableAxis
{
    public string axisName;
    public KeyCode axisPos;
    public KeyCode axisNeg;
}

// On the "Rebindable Manager" object, which keeps itself across scenes.
public class RebindableData : MonoBehaviour
{
    internal static RebindableData current;

    // The defaults that the asset's inspector held.
    static readonly string[] keyNames = { "mainAttack", "spAttack", "scroll0", "scroll1", "scroll2", "trigger",
        "bag0", "bag1", "bag2", "bag3", "bag4", "bag5", "emo0", "emo1", "emo2", "emo3", "emo4", "emo5" };
    static readonly KeyCode[] keyDefaults = { KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Q, KeyCode.E, KeyCode.R, KeyCode.F,
        KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6,
        KeyCode.Z, KeyCode.X, KeyCode.C, KeyCode.B, KeyCode.N, KeyCode.M };

    List<RebindableKey> keys;
    List<RebindableAxis> axes;

    void Awake()
    {
        current = this;
        DontDestroyOnLoad(gameObject);
        ActivateDefaultKeys();
        ActivateDefaultAxes();
        foreach (RebindableKey k in keys) k.input = (KeyCode)PlayerPrefs.GetInt("rebind_" + k.inputName, (int)k.input);
        foreach (RebindableAxis a in axes)
        {
            a.axisPos = (KeyCode)PlayerPrefs.GetInt("rebind_" + a.axisName + "+", (int)a.axisPos);
            a.axisNeg = (KeyCode)PlayerPrefs.GetInt("rebind_" + a.axisName + "-", (int)a.axisNeg);
        }
    }

    public List<RebindableKey> GetCurrentKeys() { return keys; }
    public List<RebindableAxis> GetCurrentAxes() { return axes; }

    public void ActivateDefaultKeys()
    {
        keys = new List<RebindableKey>();
        for (int i = 0; i < keyNames.Length; i++) keys.Add(new RebindableKey { inputName = keyNames[i], input = keyDefaults[i] });
    }

    // In the order of the key-set page (MyInput.setKey): up, down, left, right.
    public void ActivateDefaultAxes()
    {
        axes = new List<RebindableAxis> {
            new RebindableAxis { axisName = "Vertical", axisPos = KeyCode.W, axisNeg = KeyCode.S },
            new RebindableAxis { axisName = "Horizontal", axisPos = KeyCode.D, axisNeg = KeyCode.A } };
    }

    public void SaveKeys()
    {
        foreach (RebindableKey k in keys) PlayerPrefs.SetInt("rebind_" + k.inputName, (int)k.input);
    }

    public void SaveAxes()
    {
        foreach (RebindableAxis a in axes)
        {
            PlayerPrefs.SetInt("rebind_" + a.axisName + "+", (int)a.axisPos);
            PlayerPrefs.SetInt("rebind_" + a.axisName + "-", (int)a.axisNeg);
        }
    }
}

public static class RebindableInput
{
    public static bool GetKeyDown(string name)
    {
        RebindableKey k = RebindableData.current.GetCurrentKeys().Find(x => x.inputName == name);
        return k != null && Input.GetKeyDown(k.input);
    }

    public static float GetAxis(string name)
    {
        RebindableAxis a = RebindableData.current.GetCurrentAxes().Find(x => x.axisName == name);
        return a == null ? 0 : (Input.GetKey(a.axisPos) ? 1 : 0) - (Input.GetKey(a.axisNeg) ? 1 : 0);
    }
}
