using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using PCI3009_NET;

namespace PCI3009.Tests
{
    /// <summary>
    /// Runs a program of this repository under Mono as a user runs it, against the simulated board
    /// (stubs/pci3009), with its own signals and outputs files. Two boards are present, so each
    /// program lists both before it asks once which one to open.
    /// </summary>
    public sealed class Board : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "pci3009-" + Guid.NewGuid().ToString("N"));
        public string Signals { get { return Path.Combine(Folder, "signals.txt"); } }
        public string OutputsFile { get { return Path.Combine(Folder, "outputs.txt"); } }

        /// <summary>One generous limit for a whole run, and for a value a test waits for.</summary>
        public static readonly TimeSpan Timeout = TimeSpan.FromMinutes(2);

        public Board(string signals = "")
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Signals, "boards 2\n" + signals);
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

        /// <summary>Points the simulated board of this process at this board's files.</summary>
        public void UseHere()
        {
            Environment.SetEnvironmentVariable("PCI3009_SIGNALS", Signals);
            Environment.SetEnvironmentVariable("PCI3009_OUTPUTS", OutputsFile);
        }

        public string Outputs { get { return File.Exists(OutputsFile) ? File.ReadAllText(OutputsFile) : ""; } }

        /// <summary>Waits until the condition holds, within the one timeout.</summary>
        public static void Until(Func<bool> condition)
        {
            DateTime deadline = DateTime.Now + Timeout;
            while (!condition())
            {
                if (DateTime.Now > deadline)
                    throw new TimeoutException("the awaited value did not arrive");
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Starts the program with its standard input read from the typed lines and returns what
        /// it printed.
        /// </summary>
        public string Run(string exe, string input)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Program(exe) + "\"");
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
                if (!p.WaitForExit((int)Timeout.TotalMilliseconds))
                {
                    p.Kill();
                    throw new TimeoutException(exe + " did not end; it printed:\n" + Tail(output.Result));
                }
                return Listed(output.Result);
            }
        }

        /// <summary>A step's entry that presses a key alone, for a program that waits for one.</summary>
        public const string AnyKey = "";

        /// <summary>
        /// Runs the program in tmux, so that its key checks see keys, and answers it as a user
        /// does: steps are pairs of a text the program prints and the entry typed once that text
        /// shows after the one before (the lines of an entry are typed one after another); once
        /// board 1 is listed, board 0 is opened by index, first or after the first step where that
        /// step presses a key.
        /// Once the regular expression running matches the screen, a key is pressed every half
        /// second until the program ends. Returns the terminal's screen and history.
        /// </summary>
        public string RunInTerminal(string exe, string running, params string[] steps)
        {
            Tmux("-f /dev/null start-server \\; set-option -g remain-on-exit on \\; set-option -g history-limit 50000"
                + " \\; new-session -d -s main -x 120 -y 40 -c '" + Folder + "' "
                + "'PCI3009_SIGNALS=" + Signals + " PCI3009_OUTPUTS=" + OutputsFile + " mono " + Program(exe) + "'");
            try
            {
                DateTime deadline = DateTime.Now + Timeout;
                int at = 0, key = steps.Length > 1 && steps[1] == AnyKey ? 2 : 0;
                steps = steps.Select((step, k) => k % 2 == 0 ? Regex.Escape(step) : step).ToArray();
                steps = steps.Take(key).Concat(new[] { @"PCI3009-1[\s\S]*Identifier \(1\)\?", "0", "index of the board", "0" })
                    .Concat(steps.Skip(key)).ToArray();
                for (int k = 0; k < steps.Length; k += 2)
                    at = Type(steps[k + 1], WaitFor(steps[k], at, deadline));
                WaitFor(running, 0, deadline);
                while (!Dead())
                {
                    if (DateTime.Now > deadline)
                        throw new TimeoutException(exe + " did not end; it shows:\n" + Tail(Screen()));
                    Tmux("send-keys -t main -l q");
                    Thread.Sleep(500);
                }
                return Screen();
            }
            finally
            {
                Tmux("kill-server");
            }
        }

        /// <summary>Waits until the pattern matches the screen from the position at.</summary>
        Match WaitFor(string pattern, int at, DateTime deadline)
        {
            Regex expected = new Regex(pattern);
            while (true)
            {
                bool dead = Dead();
                string screen = Screen();
                Match match = expected.Match(screen, Math.Min(at, screen.Length));
                if (match.Success)
                    return match;
                if (dead || DateTime.Now > deadline)
                    throw new TimeoutException("waited for \"" + pattern + "\"; the program shows:\n" + Tail(screen));
                Thread.Sleep(100);
            }
        }

        /// <summary>Types the entry after the text shown, and returns the position after it.</summary>
        int Type(string entry, Match shown)
        {
            if (entry == AnyKey)
                Tmux("send-keys -t main -l x");
            foreach (string line in entry.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                Tmux("send-keys -t main -l '" + line + "' \\; send-keys -t main Enter");
            return shown.Index + shown.Length;
        }

        bool Dead()
        {
            return Tmux("display-message -p -t main '#{pane_dead}'").Trim() == "1";
        }

        string Screen()
        {
            return Tmux("capture-pane -p -J -S - -t main");
        }

        static string Program(string exe)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe);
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

        /// <summary>Returns what the program printed once it shows that board 1 was listed.</summary>
        static string Listed(string printed)
        {
            if (!printed.Contains("PCI3009-1"))
                throw new InvalidOperationException("board 1 was not listed; the program printed:\n" + Tail(printed));
            return printed;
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
