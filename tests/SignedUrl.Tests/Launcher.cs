/*
 * Runs the phone launcher as its own dotnet process on each call, so static state such as the
 * popup stack starts empty every time and only the data folder carries over between runs. Run
 * finds the built Phone.dll relative to the solution folder and passes the data folder through
 * SIGNEDURL_DATA, the variable the FileSystem stub reads. It then writes each command as one line
 * on standard input, closes the input and waits for the process to exit. The constructor splits
 * everything printed into screens at the "----" separator lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace SignedUrl.Tests
{
    /// <summary>
    /// Starts the launcher that the README's start command runs, in a process of its own with the
    /// given data folder, types the commands and collects the screens it prints.
    /// </summary>
    internal sealed class Launcher
    {
        private Launcher(string output, int exitCode)
        {
            Output = output;
            ExitCode = exitCode;
            // Any text before the first separator is dropped: for "x----\nA----\nB" the screens
            // are "A" and "B".
            Screens = output.Split("----\n").Skip(1).ToList();
        }

        public string Output { get; }
        public int ExitCode { get; }
        public List<string> Screens { get; }
        /// <summary>
        /// Throws if the run printed no separator at all.
        /// </summary>
        public string Last => Screens[Screens.Count - 1];

        /// <summary>
        /// Each call makes a new empty folder, so the app sees a first start.
        /// </summary>
        public static string NewDataFolder() => Directory.CreateTempSubdirectory("signedurl-test-").FullName;

        public static Launcher Run(string dataFolder, params string[] commands)
        {
            var directory = new DirectoryInfo(AppContext.BaseDirectory);
            // For a base directory such as bin/Debug/net10.0, this gives "Debug", so the test runs
            // the Phone build of the same configuration.
            var configuration = directory.Parent.Name;
            // The solution file must be in an ancestor folder of the test output.
            while (!File.Exists(Path.Combine(directory.FullName, "SignedUrl.slnx")))
            {
                directory = directory.Parent;
            }
            var program = Path.Combine(directory.FullName, "stubs", "Phone", "bin", configuration, "net10.0", "Phone.dll");

            var start = new ProcessStartInfo("dotnet", $"\"{program}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.Environment["SIGNEDURL_DATA"] = dataFolder;

            using var process = Process.Start(start);
            // Reading starts before any command is written, so the child cannot stall on a full
            // output pipe while the test is still writing its input.
            var output = process.StandardOutput.ReadToEndAsync();
            try
            {
                foreach (var command in commands)
                {
                    process.StandardInput.WriteLine(command);
                }
                // Closing the input marks the end of the commands.
                process.StandardInput.Close();
            }
            catch (IOException)
            {
                // The app ended before it took every command.
            }
            // The test waits for up to two minutes, then kills the process and fails the test.
            if (!process.WaitForExit(120_000))
            {
                process.Kill();
                throw new TimeoutException("The launcher did not end");
            }
            return new Launcher(output.Result, process.ExitCode);
        }
    }
}
