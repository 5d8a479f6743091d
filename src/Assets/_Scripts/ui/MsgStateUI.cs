/*
 * Shows the last ten added lines on a Text component as a rolling log, rewriting the whole text on
 * each add.
 */
using UnityEngine;
using UnityEngine.UI;

public class MsgStateUI : UIBase
{
    public const int lineCount = 10;

    private Text text;
    private int currLine = 0;
    private string[] lineList = new string[lineCount];

    protected override void start()
    {
        base.start();

        text = GetComponent<Text>();
    }

    public void addLine(string line)
    {
        // Once ten lines are held, every line moves up one slot, the oldest is dropped and the new
        // line goes last. Before that, unfilled slots stay null and add empty lines to the text.
        if (currLine >= lineCount) {
            for (int i = 0; i < lineCount - 1; i++) {
                lineList[i] = lineList[i + 1];
            }
            lineList[lineCount - 1] = line;
        } else {
            lineList[currLine] = line;
            currLine++;
        }

        string str = string.Empty;

        for (int i = 0; i < lineCount; i++) {
            str += lineList[i] + "\n";
        }

        text.text = str;
    }
}
