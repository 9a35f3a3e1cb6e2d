// Stand-in for the Unity player: builds the scene, runs the frame loop and reads typed commands (see README).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string script = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) Environment.SetEnvironmentVariable("GAME_DATA_DIR", args[++i]);
            else if (args[i] == "--offline") Environment.SetEnvironmentVariable("GAME_OFFLINE", "1");
            else script = args[i];
        }

        // The bridge class is found by name among loaded assemblies, as a plug-in would be.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(FacebookManager).TypeHandle);

        Scene.Build();
        var commands = new Commands();
        TextReader input = script != null ? new StringReader(File.ReadAllText(script)) : Console.In;
        string line;
        while (!PlayerLoop.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            Console.WriteLine("> " + line);
            commands.Run(line);
        }
        PlayerLoop.Broadcast("OnApplicationQuit", null);
        Console.WriteLine(PlayerLoop.QuitRequested ? "Application quit." : "Host ended.");
        return 0;
    }
}
