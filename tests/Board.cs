using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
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
            UseHere();
            card = new cl_PCI3009();
            if (card.i_OpenBoardViaIndex(0) != 0)
                throw new InvalidOperationException("board 0 did not open");
            return card;
        }

        cl_PCI3009 card;

        /// <summary>
        /// Points the simulated board of this process at this board's files. cl_PCI3009 binds
        /// the interrupt routine to the first instance of a process that installs it; each test
        /// stands for a program of its own, so that binding starts empty as in a new process.
        /// </summary>
        public void UseHere()
        {
            Environment.SetEnvironmentVariable("PCI3009_SIGNALS", Signals);
            Environment.SetEnvironmentVariable("PCI3009_OUTPUTS", OutputsFile);
            typeof(cl_PCI3009).GetField("v_IntFunc", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        public string Outputs { get { return File.Exists(OutputsFile) ? File.ReadAllText(OutputsFile) : ""; } }

        /// <summary>
        /// Starts the program with the typed lines and returns what it printed. With a terminal
        /// the program runs in tmux, so that its key checks see keys: the lines are typed one by
        /// one (after a first key when the program waits for one), then keyAfterMs later a key
        /// is pressed every half second until the program ends; the result is the terminal's
        /// screen and history.
        /// </summary>
        public string Run(string exe, string input, bool terminal = false, int keyAfterMs = 500, bool firstKey = false, int timeoutMs = 60000)
        {
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe);
            if (terminal)
                return RunInTerminal(program, input, keyAfterMs, firstKey, timeoutMs);
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + program + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.WorkingDirectory = Folder;
            info.EnvironmentVariables["PCI3009_SIGNALS"] = Signals;
            info.EnvironmentVariables["PCI3009_OUTPUTS"] = OutputsFile;
            using (Process p = Process.Start(info))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                p.StandardInput.Write(input);
                p.StandardInput.Close();
                if (!p.WaitForExit(timeoutMs))
                {
                    p.Kill();
                    throw new TimeoutException(exe + " did not end; it printed:\n" + Tail(output.Result));
                }
                return output.Result;
            }
        }

        string RunInTerminal(string program, string input, int keyAfterMs, bool firstKey, int timeoutMs)
        {
            Tmux("-f /dev/null start-server \\; set-option -g remain-on-exit on \\; set-option -g history-limit 50000"
                + " \\; new-session -d -s main -x 120 -y 40 -c '" + Folder + "' "
                + "'PCI3009_SIGNALS=" + Signals + " PCI3009_OUTPUTS=" + OutputsFile + " mono " + program + "'");
            try
            {
                Thread.Sleep(1000);
                if (firstKey)
                    Tmux("send-keys -t main -l x");
                foreach (string line in input.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Thread.Sleep(300);
                    Tmux("send-keys -t main -l '" + line + "' \\; send-keys -t main Enter");
                }
                Thread.Sleep(keyAfterMs);
                DateTime deadline = DateTime.Now.AddMilliseconds(timeoutMs);
                while (Tmux("display-message -p -t main '#{pane_dead}'").Trim() != "1")
                {
                    if (DateTime.Now > deadline)
                        throw new TimeoutException(program + " did not end; it shows:\n" + Tail(Tmux("capture-pane -p -J -t main")));
                    Tmux("send-keys -t main -l q");
                    Thread.Sleep(500);
                }
                return Tmux("capture-pane -p -J -S - -t main");
            }
            finally
            {
                Tmux("kill-server");
            }
        }

        /// <summary>Runs a tmux command on this board's own tmux server.</summary>
        string Tmux(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("/bin/sh", "-c \"tmux -L " + Path.GetFileName(Folder) + " " + arguments.Replace("\"", "\\\"") + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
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
