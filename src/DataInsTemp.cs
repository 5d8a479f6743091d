/*
 * Stores foldout flags for each data list as a ScriptableObject.
 */
using UnityEngine;
using System;

[Serializable]
public class DataListState
{
    public bool[] foldoutArr;
}

public class DataInsTemp : ScriptableObject
{
    public DataListState[] dataListStateArr;
}
