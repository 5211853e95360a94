using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace PCI3009.Tests
{
    /// <summary>
    /// Runs a program of this repository under Mono as a user runs it, against the simulated board
    /// (stubs/pci3009), with its own signals and outputs files.
    /// </summary>
    public sealed class Board : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "pci3009-" + Guid.NewGuid().ToString("N"));
        public string Signals { get { return Path.Combine(Folder, "signals.txt"); } }
        public string OutputsFile { get { return Path.Combine(Folder, "outputs.txt"); } }

        public Board(string signals = "")
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Signals, signals);
        }

        public string Outputs { get { return File.Exists(OutputsFile) ? File.ReadAllText(OutputsFile) : ""; } }

        /// <summary>
        /// Starts the program with the typed lines. With a terminal the program runs on a
        /// pseudo-terminal (script), so that its key checks see the keys typed; keyAfterMs types a
        /// key that long after the lines.
        /// </summary>
        public string Run(string exe, string input, bool terminal = false, int keyAfterMs = 0, int timeoutMs = 60000)
        {
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe);
            ProcessStartInfo info = terminal
                ? new ProcessStartInfo("script", "-qfec \"mono " + program + "\" /dev/null")
                : new ProcessStartInfo("mono", "\"" + program + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = Folder;
            info.EnvironmentVariables["PCI3009_SIGNALS"] = Signals;
            info.EnvironmentVariables["PCI3009_OUTPUTS"] = OutputsFile;
            info.EnvironmentVariables["TERM"] = "xterm";
            using (Process p = Process.Start(info))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                p.StandardInput.Write(input.Replace("\n", terminal ? "\r" : "\n"));
                p.StandardInput.Flush();
                if (keyAfterMs > 0)
                {
                    Thread.Sleep(keyAfterMs);
                    p.StandardInput.Write("q");
                    p.StandardInput.Flush();
                }
                if (!p.WaitForExit(timeoutMs))
                {
                    p.Kill();
                    throw new TimeoutException(exe + " did not end; it printed:\n" + Tail(output.Result));
                }
                return output.Result;
            }
        }

        static string Tail(string text)
        {
            return text.Length > 3000 ? text.Substring(text.Length - 3000) : text;
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
