/*
 * Reads a tab-separated version table at startup, storing service URLs and the game version, and
 * starts a web request for the free-hero list when that tag appears. start sizes isFreeHero to the
 * hero count and marks the first four heroes free before reading, so defaults exist before any
 * download finishes. update polls the request each frame. When it completes, update replaces the
 * flags with the indices from the comma-separated reply, falls back to the first four if none are
 * set, and drops the request so the result is handled once. onVersionCheck shows an update prompt
 * with a link when a given version differs from the stored one.
 */
using UnityEngine;

using System.Collections.Generic;

public class VersionCheckModule : ModuleBase
{
    public string analysisURL;
    public string freeHeroURL;
    public string errorURL;
    public string dlcURL;

    WWW www;

    [HideInInspector]
    public bool[] isFreeHero;


    protected override void start()
    {
        base.start();

        // Setting indices 0 to 3 requires at least four heroes in the data container.
        isFreeHero = new bool[data.heroDataContainer.dataArr.Length];
        isFreeHero[0] = true;
        isFreeHero[1] = true;
        isFreeHero[2] = true;
        isFreeHero[3] = true;

        readVersionData();
    }

    public void readVersionData()
    {
        string gameTypeName;
        string[] masterServerIP;
        int masterServerPort;
        int globalServerPort;

        // Each line is split on tabs; the first field is the tag and the following fields are its
        // values.
        List<TableReader.Line> lineDataList = TableReader.read( data.versionData.text, '\t' );

        for (int i = 0; i < lineDataList.Count; i++)
        {
            // A malformed line, such as a missing value or a non-numeric port, is logged with its
            // line number and skipped, and later lines are still read.
            try
            {
                string[] strArr = lineDataList[i].strArr;

                string tag = strArr[0];
                if (tag == "gameTypeName")
                {
                    gameTypeName = strArr[1];
                }
                else if (tag == "masterServerIP")//may be list
                {
                    // Every field after the tag becomes an address, so "masterServerIP\tA\tB"
                    // yields two entries.
                    int arrLen = strArr.Length - 1;
                    string[] tempMasterServerIP = new string[arrLen];
                    for (int j = 0; j < arrLen; j++)
                    {
                        tempMasterServerIP[j] = strArr[j + 1];
                    }
                    // A custom debug address is appended after the table's addresses.
                    if (!string.IsNullOrEmpty( DebugModule.info.customMSIP ) )
                    {
                        System.Array.Resize<string>(ref tempMasterServerIP, tempMasterServerIP.Length + 1);
                        tempMasterServerIP[tempMasterServerIP.Length - 1] = DebugModule.info.customMSIP;
                        Debug.Log("customMSIP:" + DebugModule.info.customMSIP);
                    }

                    masterServerIP = tempMasterServerIP;
                }
                else if (tag == "masterServerPort")
                {
                    masterServerPort = int.Parse(strArr[1]);
                }
                else if (tag == "globalServerPort")
                {
                    globalServerPort = int.Parse(strArr[1]);
                }
                else if (tag == "version")
                {
                    myApp.gameVersion = strArr[1];
                }
                else if (tag == "freeHeroURL")
                {
                    freeHeroURL = strArr[1];

                    // The request starts at once and update collects its result; a second
                    // freeHeroURL line would replace the pending request.
                    www = new WWW(freeHeroURL);
                }
                else if (tag == "analysisURL")
                {
                    analysisURL = strArr[1];
                }
                else if (tag == "errorURL")
                {
                    errorURL = strArr[1];
                }
                else if (tag == "dlcURL")
                {
                    dlcURL = strArr[1];
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError( string.Format("讀取Version在第{0}行發生錯誤：{1}\n{2}", lineDataList[i].lineNum, lineDataList[i].str, e ) );
            }
        }
    }

    void onVersionCheck(string currVersion, string fileLink)
    {
        currVersion = currVersion.Trim();
        // Only surrounding whitespace is ignored, so "1.2\n" matches "1.2" but "1.20" does not.
        if (currVersion != myApp.gameVersion)
        {
            VersionCheckUI versionCheckUi = ui.getUI<VersionCheckUI>();
            versionCheckUi.link = fileLink;
            versionCheckUi.show();
        }

        Debug.Log("version check done");
    }

    protected override void update()
    {
        base.update();

        if (www != null && www.isDone)
        {
            string jsonStr = www.text;

            // Flags are cleared first so only heroes named in the reply count as free.
            for (int i = 0; i < isFreeHero.Length; i++)
            {
                isFreeHero[i] = false;
            }

            if (!string.IsNullOrEmpty( jsonStr ))
            {
                // Parsing stops at the first bad or out-of-range entry and keeps earlier ones, so
                // "2,5,x,7" marks heroes 2 and 5 only.
                try
                {
                    string[] arr = jsonStr.Split(',');
                    for (int i = 0; i < arr.Length; i++)
                    {
                        int heroIndex = int.Parse( arr[i] );
                        isFreeHero[heroIndex] = true;
                    }
                }
                catch (System.Exception)
                {
                }
            }

            int hadFreeCount = 0;
            for (int i = 0; i < isFreeHero.Length; i++)
            {
                if (isFreeHero[i])
                    hadFreeCount++;
            }

            // If the reply is empty or marks nothing, the same four defaults from start are
            // restored.
            if (hadFreeCount == 0)
            {
                isFreeHero[0] = true;
                isFreeHero[1] = true;
                isFreeHero[2] = true;
                isFreeHero[3] = true;
            }

            // Clearing the request ends the polling so the reply is processed once.
            www = null;
        }
    }
}
