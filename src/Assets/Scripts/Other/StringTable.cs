/*
 * Maps each key to its list of texts parsed from table text. get returns one entry with each
 * literal backslash-n turned into a newline, or the key itself when the key is null or absent.
 */
using System.Collections.Generic;

public class StringTable
{
    private Dictionary<string, string[]> table = new Dictionary<string, string[]>();

    public void setup(string text)
    {
        table.Clear();
        foreach (TableReader.Line line in TableReader.read(text))
        {
            // Rows with fewer than two columns are skipped, and a repeated key keeps its last row.
            if (line.strArr.Length >= 2)
            {
                table[line.strArr[0]] = TableReader.getArgs(line.strArr);
            }
        }
    }

    public string get(string key)
    {
        return get(key, 0);
    }

    public string get(string key, int option)
    {
        string[] arr;
        if (key == null || !table.TryGetValue(key, out arr))
        {
            return key;
        }
        // An option past the end falls back to the last entry: with three entries, option 5 reads
        // index 2.
        return arr[option < arr.Length ? option : arr.Length - 1].Replace("\\n", "\n");
    }
}
