/*
 * Drives the TimerCounterWatchdog window through reflection: private fields are read by name, and
 * private event handlers are invoked with the window as sender. A test loads the window, sets its
 * controls, clicks start, and then polls labels as the display timer refreshes them. Each window
 * test calls UseHere on its Board before creating a window. In finally it closes the board held in
 * the window's _board field and disposes the window, so a failed assertion still releases both.
 * The last test reads the board digital inputs directly through Open.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using PCI3009_NET;
using Xunit;
using Window = TimerCounterWatchdog.TimerCounterWatchdog;

namespace PCI3009.Tests
{
    /// <summary>
    /// The window created as its Program creates it, its handlers driven as the clicks and the
    /// display timer drive them. It needs a display (.ci/run starts Xvfb).
    /// </summary>
    public class TimerCounterWatchdogTests
    {
        /// <summary>
        /// Reads a non-public instance field by name and casts it to T; a misspelled name makes
        /// GetField return null, and the lookup then fails with an exception.
        /// </summary>
        static T Field<T>(Window window, string name)
        {
            return (T)typeof(Window).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
        }

        /// <summary>
        /// Invokes a private handler with the window as sender and EventArgs.Empty, the two
        /// arguments an EventHandler takes.
        /// </summary>
        static void Call(Window window, string handler)
        {
            typeof(Window).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { window, EventArgs.Empty });
        }

        /// <summary>
        /// Runs one display timer tick first, so the label shows the board's state now rather than
        /// at the last tick.
        /// </summary>
        static string Label(Window window, string name)
        {
            Call(window, "timerDisplayTimer_Tick");
            return Field<Label>(window, name).Text;
        }

        /// <summary>Loads the window on board 0 and starts index, mode and time base with the reload value.</summary>
        static Window Start(int index, int mode, int reload, int timeBase, int action = 0, bool interrupt = false)
        {
            // The load handler runs before any control is set, and start is clicked only after all
            // six controls are set.
            var window = new Window();
            Call(window, "timerCounterWatchdogInterrupt_Load");
            Field<ComboBox>(window, "timerCounterWatchdogComboBox").SelectedIndex = index;
            Field<ComboBox>(window, "modeComboBox").SelectedIndex = mode;
            Field<NumericUpDown>(window, "reloadValueUP").Value = reload;
            Field<ComboBox>(window, "timeBaseComboBox").SelectedIndex = timeBase;
            Field<ComboBox>(window, "outputActionComboBox").SelectedIndex = action;
            Field<CheckBox>(window, "interruptCheckBox").Checked = interrupt;
            Call(window, "startButton_Click");
            return window;
        }

        static void Close(Window window)
        {
            // The board is closed through the window's own field, before any later Start in the
            // same test loads another window.
            Field<cl_PCI3009>(window, "_board").i_CloseBoard();
            window.Dispose();
        }

        [Fact]
        public void TimerCountsDownCountsItsInterruptsAndStops()
        {
            using (var board = new Board())
            {
                board.UseHere();
                Window window = Start(1, 1, 100, 1, interrupt: true); // TIMER, 100 ms
                try
                {
                    // Reaching an interrupt count of 2 means the timer has elapsed at least twice;
                    // the value must then lie between 0 and the reload value of 100.
                    Board.Until(() => int.Parse(Label(window, "timerInterruptCounterLabel")) >= 2);
                    Assert.InRange(int.Parse(Label(window, "timerValueLabel")), 0, 100);
                    Assert.Equal("1", Label(window, "timerDownStatusLabel"));
                    Call(window, "stopButton_Click");
                    Assert.True(Field<Button>(window, "startButton").Enabled);
                    long value = 0;
                    // down starts at 1, so the assertion below shows that the status call wrote 0
                    // after stop.
                    byte down = 1, trigger = 0, output = 0;
                    Assert.Equal(0, Field<cl_PCI3009>(window, "_board").i_TmrCptWatGetStatus(1, ref value, ref down, ref trigger, ref output));
                    Assert.Equal(0, down);
                }
                finally
                {
                    Close(window);
                }
            }
        }

        [Fact]
        public void WatchdogTwoSetsTheOutputsWhenTriggeredAndClearsThemWhenItElapses()
        {
            using (var board = new Board())
            {
                board.UseHere();
                Window window = Start(2, 0, 300, 1); // WATCHDOG, 300 ms
                try
                {
                    // Triggering sets all four outputs, F, while the trigger state reads 0; once
                    // the 300 ms elapse, the state turns 1 and the outputs clear.
                    Call(window, "triggerButton_Click");
                    Assert.Equal("F", Label(window, "timerDigitalOutputsLabel"));
                    Assert.Equal("0", Label(window, "timerTriggerStateLabel"));
                    Board.Until(() => Label(window, "timerTriggerStateLabel") == "1");
                    Assert.Equal("0", Label(window, "timerDigitalOutputsLabel"));
                    // The Board records exactly these two writes: set, then clear.
                    Assert.Equal("do F\ndo 0\n", board.Outputs);
                }
                finally
                {
                    Close(window);
                }
            }
        }

        [Fact]
        public void CountersCountAsNamedAndTheOutputActionIsTheChosenOne()
        {
            using (var board = new Board("pulses 1000\n"))
            {
                board.UseHere();
                Window window = Start(0, 2, 65535, 0); // UP_COUNTER
                try
                {
                    // The first value is taken before waiting, so the loop ends only once the
                    // count has grown past it.
                    int first = int.Parse(Label(window, "timerValueLabel"));
                    Board.Until(() => int.Parse(Label(window, "timerValueLabel")) > first);
                    Assert.Equal("0", Label(window, "timerDownStatusLabel"));
                }
                finally
                {
                    Close(window);
                }
                // The second window uses the same Board after the first window closed its board;
                // with reload 100 and action 1, the output state must become 1 and the down status
                // 1.
                window = Start(0, 3, 100, 0, action: 1); // DOWN_COUNTER, SET_HIGH
                try
                {
                    Board.Until(() => Label(window, "timerOutputStateLabel") == "1");
                    Assert.Equal("1", Label(window, "timerDownStatusLabel"));
                }
                finally
                {
                    Close(window);
                }
            }
        }

        [Fact]
        public void BoardDigitalInputsReadTheSignals()
        {
            using (var board = new Board("di A\n"))
            {
                cl_PCI3009 card = board.Open();
                byte value = 0;
                // Signal A is binary 1010, so input 1 reads 1 and all inputs read 0xA.
                Assert.Equal(0, card.i_DigitalInputRead1(1, ref value));
                Assert.Equal(1, value);
                Assert.Equal(0, card.i_DigitalInputReadAll(ref value));
                Assert.Equal(0xA, value);
                // The filter call is checked only for its return code.
                Assert.Equal(0, card.i_DigitalInputEnableDisableFilter(1, 100));
            }
        }
    }
}
