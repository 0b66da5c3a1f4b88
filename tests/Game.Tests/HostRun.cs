using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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
        public const string AcceptConsent = "call GDPRInitialPopup.OnAcceptClick";
        /// <summary>A first start, its consent accepted, on to the main menu.</summary>
        public static readonly string[] ToMain = { "wait 3", AcceptConsent, "wait 4" };
        /// <summary>ToMain, then Main's Play; the first visit to Select opens the new terms, which AcceptSelectTerms accepts.</summary>
        public static readonly string[] ToSelect = ToMain.Concat(new[] { "call MainMenu.OnPlayClick", "wait 3" }).ToArray();
        public static readonly string[] AcceptSelectTerms = { "call TermsPopup.OnConfirmClick", "call PopupManagerSelect.CloseTerms" };
        /// <summary>ToSelect with the terms accepted.</summary>
        public static readonly string[] InSelect = ToSelect.Concat(AcceptSelectTerms).ToArray();
        /// <summary>Main's Play; every third one first asks for a rating, which is declined.</summary>
        public static readonly string[] Play = { "call MainMenu.OnPlayClick", "call PopupManagerMain.CloseRate", "wait 3" };
        /// <summary>A later start, to Select again (consent and terms already given).</summary>
        public static readonly string[] BackToSelect = new[] { "wait 3" }.Concat(Play).ToArray();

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

        /// <summary>Runs a route (such as ToMain), then the commands.</summary>
        public string Run(IEnumerable<string> route, params string[] commands)
        {
            return Run(route.Concat(commands).ToArray());
        }

        /// <summary>A file of the data folder.</summary>
        public string Data(string file)
        {
            return File.ReadAllText(Path.Combine(DataPath, file));
        }

        /// <summary>A copy of the game server's stand-in, to be changed by a test and named by JALTEVIO_SERVER.</summary>
        public string ServerCopy()
        {
            string from = Path.Combine(Repository(), "stubs", "JalteVio.android", "server"), to = DataPath + "-server";
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Environment["JALTEVIO_SERVER"] = to;
            return to;
        }

        public static string Repository()
        {
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "JalteVio.android", "server")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>An output cut into its shows, each from its "scene" line; the first part is what came before the first show.</summary>
        public static string[] Shows(string output)
        {
            return Regex.Split(output, "(?m)^(?=scene )");
        }

        /// <summary>The n-th show (from 1) of an output, or "".</summary>
        public static string Show(string output, int n)
        {
            string[] shows = Shows(output);
            return n < shows.Length ? shows[n] : "";
        }

        /// <summary>The last show of an output (all of it if it has none).</summary>
        public static string LastShow(string output)
        {
            return Shows(output).Last();
        }

        /// <summary>An object of the last show (the first line starting with name) and everything below it.</summary>
        public static string Part(string output, string name)
        {
            string[] lines = LastShow(output).Split('\n');
            int at = Array.FindIndex(lines, l => l.TrimStart().StartsWith(name, StringComparison.Ordinal));
            if (at < 0) return "";
            int indent = lines[at].Length - lines[at].TrimStart().Length;
            return string.Join("\n", new[] { lines[at] }.Concat(lines.Skip(at + 1).TakeWhile(l => l.Length - l.TrimStart().Length > indent)));
        }

        /// <summary>The native library's report lines (reports.log in the data folder).</summary>
        public string Reports()
        {
            string path = Path.Combine(DataPath, "reports.log");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }
}
