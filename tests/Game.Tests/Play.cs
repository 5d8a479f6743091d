using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game through the host, as `dotnet run --project host` does, with a fresh home folder, and feeds it input lines.
public static class Play
{
    /// <summary>
    /// A new temp folder per boot: saved settings from an earlier test cannot leak in. HOME is set
    /// for the whole process, which is why tests never run in parallel.
    /// </summary>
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
        // A new program start: nothing that an earlier boot in this process left to invoke may run, and the debug
        // hotkeys' attack delay starts unset.
        ((System.Collections.IList)typeof(InvokeManager).GetField("entryList", System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        TransferTeleport.clear();
        DebugModule.delayAttackTime = 0f;
        HostApp.Boot();
        return Input(lines);
    }

    // Runs frames until the match's battle round begins; returns what was printed.
    public static string UntilBattle()
    {
        string output = "";
        // At most 200 × 30 frames. The method returns even if the battle never starts, so callers
        // check the state themselves.
        for (int i = 0; i < 200 && MyApp.instance.myGame.ruleModule.roundState != RuleModule.ROUND_STATE_BATTLE; i++) {
            output += Input("frames 30");
        }
        return output;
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
        // The writer handed to act and Console both write into output, so the host's lines and
        // anything printed land in one string.
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try {
            act(output);
        } finally {
            // Restored in finally, so an assert failing inside act does not leave later console
            // output going to a discarded writer.
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // A web server on this machine standing in for the one at versionData's free-hero URL.
    public static HttpListener Listen(out string url)
    {
        int port;
        // Port 0 lets the OS choose a free port. The probe is stopped so HttpListener can bind
        // that port.
        using (var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0)) {
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        // HttpListener prefixes must end with a slash.
        url = "http://127.0.0.1:" + port + "/";
        HttpListener server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        return server;
    }

    // The URL of the last request that Answer served.
    public static string requested;

    // Answers the server's next request with the body; the event is set once it is served.
    public static ManualResetEvent Answer(HttpListener server, string body)
    {
        ManualResetEvent served = new ManualResetEvent(false);
        // The callback runs on another thread; wait on the returned event before reading
        // requested.
        server.BeginGetContext(r => {
            HttpListenerContext c = server.EndGetContext(r);
            requested = c.Request.RawUrl;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body);
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
            served.Set();
        }, null);
        return served;
    }

    // Points a URL of the booted game's versionData (e.g. "http://127.0.0.1/freeHero.txt") at url.
    public static void PointUrl(string name, string url)
    {
        // Replace swaps every occurrence of name in the whole text, not only the first.
        Database.instance.versionData = new TextAsset(Database.instance.versionData.text.Replace(name, url));
    }
}
