using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs the host as the program starts it: a process of its own with its own data folder, fed
    /// commands on standard input; returns what it printed.
    /// </summary>
    public class HostRun
    {
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        public readonly Dictionary<string, string> Environment = new Dictionary<string, string>();

        public HostRun()
        {
            Directory.CreateDirectory(DataPath);
        }

        public string Run(params string[] commands)
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.Environment["UNITY_PERSISTENT_DATA_PATH"] = DataPath;
            foreach (var pair in Environment)
                info.Environment[pair.Key] = pair.Value;
            using (Process process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEndAsync();
                foreach (string command in commands)
                    process.StandardInput.WriteLine(command);
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                Assert.True(process.WaitForExit(120000), "the host did not quit");
                return output.Result + error.Result;
            }
        }

        /// <summary>The native library's report lines (reports.log in the data folder).</summary>
        public string Reports()
        {
            string path = Path.Combine(DataPath, "reports.log");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }
}
