using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PCI3009_NET;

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

        /// <summary>
        /// Opens board 0 in this process, as the programs do through cl_PCI3009, on this board's
        /// signals and outputs files; Dispose closes it.
        /// </summary>
        public cl_PCI3009 Open()
        {
            Environment.SetEnvironmentVariable("PCI3009_SIGNALS", Signals);
            Environment.SetEnvironmentVariable("PCI3009_OUTPUTS", OutputsFile);
            card = new cl_PCI3009();
            if (card.i_OpenBoardViaIndex(0) != 0)
                throw new InvalidOperationException("board 0 did not open");
            return card;
        }

        cl_PCI3009 card;

        public string Outputs { get { return File.Exists(OutputsFile) ? File.ReadAllText(OutputsFile) : ""; } }

        /// <summary>
        /// Starts the program with the typed lines. With a terminal the program runs on a
        /// pseudo-terminal (script), so that its key checks see keys: the lines are typed one by
        /// one, then keyAfterMs later a key is pressed every half second until the program ends.
        /// </summary>
        public string Run(string exe, string input, bool terminal = false, int keyAfterMs = 500, int timeoutMs = 60000)
        {
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe);
            ProcessStartInfo info = terminal
                ? new ProcessStartInfo("script", "-qfec \"stty cols 120 rows 40; mono " + program + "\" /dev/null")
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
                if (!terminal)
                {
                    p.StandardInput.Write(input);
                    p.StandardInput.Close();
                }
                else
                {
                    Thread.Sleep(1000);
                    foreach (string line in input.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        p.StandardInput.Write(line + "\r");
                        p.StandardInput.Flush();
                        Thread.Sleep(200);
                    }
                    Thread.Sleep(keyAfterMs);
                    DateTime deadline = DateTime.Now.AddMilliseconds(timeoutMs);
                    try
                    {
                        while (!p.HasExited && DateTime.Now < deadline)
                        {
                            p.StandardInput.Write("q");
                            p.StandardInput.Flush();
                            Thread.Sleep(500);
                        }
                    }
                    catch (IOException)
                    {
                        // the program ended between two keys
                    }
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
            if (card != null)
                card.i_CloseBoard();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
