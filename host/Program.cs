// The start: a console program that stands in for the engine's player. It boots the game and
// reads one command a line from standard input (see README.md).
using System;
using System.IO;

static class Program
{
    static int Main(string[] args)
    {
        string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR"), scene = HostApp.BootScene;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data") data = args[i + 1];
            if (args[i] == "--scene") scene = args[i + 1];
        }
        if (string.IsNullOrEmpty(data)) data = Path.Combine(Directory.GetCurrentDirectory(), "data");
        HostApp.Boot(data, scene);
        Console.WriteLine("scene " + UnityEngine.EngineLoop.ActiveSceneName + " (type a command, 'quit' to stop)");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            string output = HostApp.Execute(line);
            if (output.Length > 0) Console.WriteLine(output);
            if (UnityEngine.EngineLoop.QuitRequested) break;
        }
        return 0;
    }
}
