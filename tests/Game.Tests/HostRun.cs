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

        // servicesUrl: run online, with the game's services at that address.
        readonly string servicesUrl;

        // The random seed the game runs with, so runs repeat.
        public string Seed = "1";

        public HostRun(string servicesUrl = null) { this.servicesUrl = servicesUrl; Directory.CreateDirectory(DataDir); }

        Process live;

        // Starts the host reading commands from its standard input.
        public void Start() { live = Process.Start(StartInfo(null)); }

        // Sends one command and returns what it printed.
        public string Send(string command)
        {
            live.StandardInput.WriteLine(command);
            live.StandardInput.WriteLine("frames 0");
            live.StandardInput.Flush();
            var text = new System.Text.StringBuilder();
            string line;
            while ((line = live.StandardOutput.ReadLine()) != null && line != "> frames 0") text.AppendLine(line);
            return text.ToString();
        }

        public string Play(params string[] lines)
        {
            string script = Path.Combine(DataDir, "script.txt");
            File.WriteAllLines(script, lines);
            using var process = Process.Start(StartInfo(script));
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            if (!process.WaitForExit(120000)) { process.Kill(true); throw new TimeoutException(output); }
            return output + error.Result;
        }

        ProcessStartInfo StartInfo(string script)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardInput = script == null,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.Environment["GAME_RANDOM_SEED"] = Seed;
            if (servicesUrl != null) start.Environment["GAME_SERVICES_URL"] = servicesUrl;
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), servicesUrl == null ? "--offline" : null, "--data", DataDir, script })
                if (arg != null) start.ArgumentList.Add(arg);
            return start;
        }

        // Mixes the colour of the nearest wolf with the number keys (1-3 red, 4-6 green, 7-9 blue: none, half, full), fires
        // and returns the screen after the shot.
        public string ShootNearest()
        {
            string screen = Send("show");
            var nearest = System.Text.RegularExpressions.Regex.Matches(screen, @"wolf (?<name>[A-Za-z ]+?)(?: \(\+[^)]*\))? at (?<d>-?\d+)%")
                .OrderBy(m => int.Parse(m.Groups["d"].Value)).FirstOrDefault();
            if (nearest == null) return Send("wait 0.5") + Send("show");
            var map = (ColorMap)UnityEngine.Resources.Load("ColorMap");
            UnityEngine.Color color = map.FindColorPairByName(nearest.Groups["name"].Value).input;
            for (int channel = 0; channel < 3; channel++)
                if (color[channel] > 0) Send("key Alpha" + (1 + 3 * channel + (color[channel] >= 1 ? 2 : 1)));
            Send("key Space");
            Send("wait 1.6");
            return Send("show");
        }

        // Shoots until a screen shows the text (or the shots run out) and returns that screen.
        public string ShootUntil(string text, int shots = 40)
        {
            string screen = "";
            for (int shot = 0; shot < shots && !screen.Contains(text); shot++) screen = ShootNearest();
            return screen;
        }

        // Waits a second at a time until a screen shows the text (or the seconds run out) and returns that screen.
        public string WaitFor(string text, int seconds = 20)
        {
            string screen = "";
            for (int second = 0; second < seconds && !screen.Contains(text); second++) screen = Send("wait 1") + Send("show");
            return screen;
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

        // The game time a "show" printed, in seconds.
        public static float Time(string screen)
        {
            return float.Parse(System.Text.RegularExpressions.Regex.Match(screen, @"time (\S+)s").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
            if (live != null && !live.HasExited) live.Kill(true);
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
