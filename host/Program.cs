// The start: dotnet run --project host -- [--data DIR] [SCRIPT]
// Reads one command a line from SCRIPT or standard input (see GameHost.Command).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = null, script = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else script = args[i];
        }
        GameHost.Start(data);
        TextReader input = script == null ? Console.In : File.OpenText(script);
        string line;
        while (!Application.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try
            {
                if (!GameHost.Command(line)) break;
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
        GameHost.Quit();
        return 0;
    }
}
