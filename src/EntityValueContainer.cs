/*
 * Parses the entity value table into arrays of CustomValue grouped by kind ID, which
 * getCustomValue then looks up. A kindID row stores the open group and starts a new one. A value
 * or valueL row adds an entry, and valueL also marks it as a level value. A failing line is logged
 * with its number and text, and parsing continues.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 數值表
/// </summary>
public class EntityValueContainer : DataContainer
{
    private Dictionary<string, CustomValue[]> dic = new Dictionary<string, CustomValue[]>();

    /// <summary>
    /// database must already be set, as Database.addDataContainer does, because the table text
    /// comes from database.entityValueTable.
    /// </summary>
    public override void setup()
    {
        base.setup();
        setup(database.entityValueTable.text);
    }

    public void setup(string content)
    {
        List<TableReader.Line> lines = TableReader.read(content);
        List<CustomValue> values = null;
        string key = null;
        // Clearing first lets a re-parse replace the old groups.
        dic.Clear();
        for (int i = 0; i < lines.Count; i++)
        {
            string[] strArr = lines[i].strArr;
            string label = strArr[0];
            setArgs(strArr);
            skip();
            try
            {
                if (label == "kindID")
                {
                    // A duplicate kind ID throws inside the try, so it is logged and does not stop
                    // the parse.
                    if (values != null)
                    {
                        if (dic.ContainsKey(key))
                            throw new Exception("重複的KindID:" + key);
                        dic.Add(key, values.ToArray());
                    }

                    values = new List<CustomValue>();
                    key = arg;
                }
                else if (label == "value" || label == "valueL")
                {
                    CustomValue value = new CustomValue();
                    value.fieldName = arg;
                    // A row needs at least three cells: label, name and one value. Values are
                    // taken from the third cell onward, and valueStr is the first of them.
                    if (strArr.Length >= 3)
                    {
                        value.valueStrArr = new string[strArr.Length - 2];
                        for (int j = 0; j < value.valueStrArr.Length; j++)
                        {
                            value.valueStrArr[j] = strArr[j + 2];
                        }
                        value.valueStr = value.valueStrArr[0];
                    }
                    else
                    {
                        throw new Exception("格式錯誤");
                    }
                    if (label == "valueL")
                        value.isLevelValue = true;
                    values.Add(value);
                }
            }
            catch (Exception err)
            {
                Debug.LogError(string.Format("讀取EntityValue在第{0}行發生錯誤：{1}\n{2}", lines[i].lineNum, lines[i].str, err));
            }
        }

        // No kindID row follows the last group, so it is stored here.
        if (values != null)
        {
            dic.Add(key, values.ToArray());
        }
    }

    /// <summary>
    /// Returns null for a kind ID that has no group.
    /// </summary>
    public CustomValue[] getCustomValue(string kindID)
    {
        CustomValue[] arr;
        if (dic.TryGetValue(kindID, out arr))
        {
            return arr;
        }
        return null;
    }

}
