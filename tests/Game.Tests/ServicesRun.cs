/*
 * Runs the services program as a separate dotnet process for a test. The constructor picks a free
 * loopback port and writes the seed scores to a JSON file unique to the instance. Url points at
 * that port, Start launches the server on it, and Dispose kills the process and deletes the file.
 * Start can come later than construction, and nothing listens at Url until then.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;

namespace Game.Tests
{
    // Runs the services stand-in on a free loopback port with its own data file (seeded with scores), until disposed.
    public sealed class ServicesRun : IDisposable
    {
        readonly string dataFile = Path.Combine(Path.GetTempPath(), "game-services-" + Guid.NewGuid().ToString("N") + ".json");
        readonly int port;
        Process process;

        public ServicesRun(params StoredScore[] scores)
        {
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // so the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            File.WriteAllText(dataFile, JsonSerializer.Serialize(scores));
        }

        public string Url { get { return "http://127.0.0.1:" + port; } }

        // Starts the server and waits until it listens.
        public ServicesRun Start()
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Services.dll"), "--port", port.ToString(), "--data", dataFile })
                start.ArgumentList.Add(arg);
            process = Process.Start(start);
            // Blocks until the server writes its first output line, which is taken as the sign
            // that it listens.
            process.StandardOutput.ReadLine();
            return this;
        }

        public static StoredScore Score(string username, int score, string platform, int difficulty, string name = null, DateTime date = default, string email = "")
        {
            // With no name given, the leaderboard name is the username; date defaults to
            // default(DateTime) and email to empty.
            return new StoredScore { Username = username, Score = score, Platform = platform, Difficulty = difficulty, Leaderboard = name ?? username, Date = date, Email = email };
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree; a run that was never started has no process
            // to kill.
            if (process != null && !process.HasExited) process.Kill(true);
            File.Delete(dataFile);
        }
    }
}
