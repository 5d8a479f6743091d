/*
 * Holds debug switches and settings that Unity can serialize, and persists them through the app's
 * save module. Both save and load walk the class's public fields by reflection and store each
 * bool, int, float or string under the field's own name. Renaming a field orphans its stored
 * value, and fields of any other type are neither saved nor restored. Call load once the save
 * module is ready to bring back earlier values.
 */
using System.Reflection;
using System;
using UnityEngine;

[Serializable]
public class DebugTempInfo {
    public bool showControlPanel;

    public bool isRobot;
    public int roundCount;
    public int levelIndex;
    public float roundTime;

    public bool dontHitMe;

    public bool ncnc;
    public bool notip;
    public bool showAllItem;

    public bool showGrid;
    public bool showGridBuilding;
    public bool showCallCount;
    public bool showFinalPlayerInfo;
    public bool showEntInfo;
    public bool showPathFinding;
    public bool showInvokeList;
    public bool showWorld;

    public bool superPower;
    public bool allHero;
    public bool showAllRoom;

    //連線
    public string customMSIP;

    public bool randomFirstMap;

    public bool showDebugHelp;
    public bool canUseKeyDebug;
    public bool showNetGUI;
    public bool skipCountdown;

    public bool showTestRoom;

    /// <summary>
    /// Writes every public field of a supported type: the value is read as an object, cast back to
    /// its exact type and passed to the matching writeLocal overload.
    /// </summary>
    public void save() {
        Type type = this.GetType();
        FieldInfo[] fields = type.GetFields();
        SaveModule save = MyApp.instance.saveModule;
        for (int i = 0; i < fields.Length; i++) {
            FieldInfo field = fields[i];
            Type realType = field.FieldType;
            if (realType == typeof(bool)) {
                bool value = (bool)field.GetValue(this);
                save.writeLocal(field.Name, value);
            }
            else if (realType == typeof(int)) {
                int value = (int)field.GetValue(this);
                save.writeLocal(field.Name, value);
            }
            else if (realType == typeof(float)) {
                float value = (float)field.GetValue(this);
                save.writeLocal(field.Name, value);
            }
            else if (realType == typeof(string)) {
                string value = (string)field.GetValue(this);
                save.writeLocal(field.Name, value);
            }
        }
    }

    /// <summary>
    /// Missing keys fall back to false, 0, 0 or null, so on first run every switch is off and
    /// customMSIP is null.
    /// </summary>
    public void load() {
        Type type = this.GetType();
        FieldInfo[] fields = type.GetFields();
        SaveModule save = MyApp.instance.saveModule;
        for (int i = 0; i < fields.Length; i++) {
            FieldInfo field = fields[i];
            Type realType = field.FieldType;
            // The type checks are exact matches, so a field of any other type, such as an enum, is
            // skipped here just as in save.
            if (realType == typeof(bool)) {
                bool value = save.readLocal<bool>(field.Name, false);
                field.SetValue(this, value);
            }
            else if (realType == typeof(int)) {
                int value = save.readLocal<int>(field.Name, 0);
                field.SetValue(this, value);
            }
            else if (realType == typeof(float)) {
                float value = save.readLocal<float>(field.Name, 0);
                field.SetValue(this, value);
            }
            else if (realType == typeof(string)) {
                string value = save.readLocal<string>(field.Name, null);
                field.SetValue(this, value);
            }
        }

    }
}
