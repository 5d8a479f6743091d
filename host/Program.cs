// The example that plays Unity's part: it builds the boot scene, then runs frames on the input lines of stdin.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        HostApp.Boot();
        string line;
        while (!HostApp.quit && (line = Console.ReadLine()) != null) {
            HostApp.Execute(line, Console.Out);
        }
    }
}
