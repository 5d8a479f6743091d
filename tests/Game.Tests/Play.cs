using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game through the host, as `dotnet run --project host` does, with a fresh home folder, and feeds it input lines.
public static class Play
{
    public static string Boot(params string[] lines)
    {
        string home = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(home);
        Environment.SetEnvironmentVariable("HOME", home);
        return Restart(lines);
    }

    // Starts the program again in the same home folder.
    public static string Restart(params string[] lines)
    {
        // A new program start: nothing that an earlier boot in this process left to invoke may run.
        ((System.Collections.IList)typeof(InvokeManager).GetField("entryList", System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        HostApp.Boot();
        return Input(lines);
    }

    public static string Input(params string[] lines)
    {
        return Capture(output => {
            foreach (string line in lines) {
                HostApp.Execute(line, output);
            }
        });
    }

    public static string Capture(Action<TextWriter> act)
    {
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try {
            act(output);
        } finally {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
