/*
 * Splits table text into rows and tab-separated cells for the data containers. read drops blank
 * rows and rows starting with "//", trims each cell, and records each kept row's 1-based line
 * number so error logs can point at it.
 */
using UnityEngine;

using System.Collections.Generic;

using System;

public class TableReader
{
    public TableReader()
    {
    }

    public static List<Line> read(string content, char splitChar = '\t')
    {
        string[] arr = content.Split('\n');
        var list = new List<Line>();
        for (int i = 0; i < arr.Length; i++)
        {
            string str = arr[i].Trim();

            if (string.IsNullOrEmpty(str))
            {
                continue;
            }

            if (str.StartsWith("//"))
            {
                continue;
            }

            var line = new Line();
            line.strArr = str.Split(splitChar);
            //消除腳本的空格字符，增強表格容錯率
            for(int strIndex = 0; strIndex < line.strArr.Length; strIndex++)
            {
                line.strArr[strIndex] = line.strArr[strIndex].Trim();
            }
            // Counts skipped blank and comment lines too, so lineNum matches the line in content;
            // the Trim above also removes a trailing \r from CRLF text.
            line.lineNum = i + 1;

            if (line.strArr.Length == 0)
            {
                Debug.LogWarning("line.strArr.Length == 0");
            }

            line.str = str;
            list.Add(line);
        }
        return list;
    }

    public static string[] getArgs(string[] strArr)
    {
        string[] arr = new string[strArr.Length - 1];
        for (int i = 0; i < arr.Length; i++)
        {
            arr[i] = strArr[i + 1];
        }
        return arr;
    }

    public class Line
    {
        public string[] strArr;
        public int lineNum;
        public string str;
    }
}
