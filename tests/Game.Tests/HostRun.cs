using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Game.Tests
{
    // Runs the host program on a script in a process of its own, with its own saved-data folder.
    public sealed class HostRun : IDisposable
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        public HostRun() { Directory.CreateDirectory(DataDir); }

        public string Play(params string[] lines)
        {
            string script = Path.Combine(DataDir, "script.txt");
            File.WriteAllLines(script, lines);
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.Environment["GAME_RANDOM_SEED"] = "1";
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--offline", "--data", DataDir, script })
                start.ArgumentList.Add(arg);
            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            if (!process.WaitForExit(120000)) { process.Kill(true); throw new TimeoutException(output); }
            return output + error.Result;
        }

        // From the title to the first frames of a game of the given difficulty (SwatchEasy, SwatchMedium, SwatchHard).
        public static string[] StartGame(string swatch, params string[] then)
        {
            return new[] { "wait 1.5", "click TapScreenButton", "wait 1.5", "click PlayButton", "wait 2", "click " + swatch }.Concat(then).ToArray();
        }

        // The text that a "show" printed, the Nth one counting from 0.
        public static string Screen(string output, int n)
        {
            return output.Split("> show").Skip(n + 1).First().Split("\n> ")[0];
        }

        public void Dispose() { try { Directory.Delete(DataDir, true); } catch (IOException) { } }
    }
}
