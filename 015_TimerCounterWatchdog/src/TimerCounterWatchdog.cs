/*
 * Opens board 0 when the form loads and hooks the board's interrupt event, then lets the user set
 * up one of three timer/counter/watchdog channels and start, stop or trigger it. Start initialises
 * and enables the chosen channel and starts a 50 ms polling timer whose ticks read that channel's
 * status into the State labels. The interrupt handler raises per-channel counts in an array that
 * each tick reads back. Every board call returns an int that is nonzero on error, and each handler
 * turns it into an exception shown in a message box.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using PCI3009_NET;

namespace TimerCounterWatchdog
{
    public partial class TimerCounterWatchdog : Form
    {
        /// <summary>
        /// Values are the board's own constants, so getEnumValue's result goes straight to
        /// i_TmrCptWatInit; member order must match the modeComboBox entries, because the combo
        /// index picks the member.
        /// </summary>
        public enum Functionality : int
        {
            WATCHDOG = (int)cl_PCI3009.PCI3009_WATCHDOG,
            TIMER = (int)cl_PCI3009.PCI3009_TIMER,
            UP_COUNTER = (int)cl_PCI3009.PCI3009_UP_COUNTER,
            DOWN_COUNTER = (int)cl_PCI3009.PCI3009_DOWN_COUNTER
        }

        /// <summary>
        /// Member order must match the outputActionComboBox entries, which getEnumValue maps by
        /// index.
        /// </summary>
        public enum Output : int
        {
            SET_LOW = (int)cl_PCI3009.PCI3009_SET_LOW,
            SET_HIGH = (int)cl_PCI3009.PCI3009_SET_HIGH,
            FLIP_FLOP = (int)cl_PCI3009.PCI3009_FLIP_FLOP
        }

        public TimerCounterWatchdog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Created in Load; every other handler calls into it.
        /// </summary>
        private cl_PCI3009 _board;

        /// <summary>
        /// One count per channel, indexed by the channel combo index 0 to 2; nothing resets it, so
        /// counts build up across runs.
        /// </summary>
        private int[] interruptCounter = new int[3];

        /// <summary>
        /// Only interrupt source 4 is counted. The mask is read in 3-bit groups (bits 0-2, 3-5,
        /// 6-8) for channels 0, 1 and 2, and the else-if chain counts just the first group with a
        /// set bit: mask 40 gives 40 &amp; 7 = 0, then 40 &amp; 56 = 40, so channel 1 is counted.
        /// </summary>
        public void v_Interrupt(object sender, cl_PCI3009.cl_EventHandlerArgs e)
        {
            if (e.dw_InterruptSrc == 4)
            {
                if ((e.dw_InterruptMask & 7) != 0)
                    interruptCounter[0]++;
                else if ((e.dw_InterruptMask & 56) != 0)
                    interruptCounter[1]++;
                else if ((e.dw_InterruptMask & 448) != 0)
                    interruptCounter[2]++;
            }
        }
        
        private void timerCounterWatchdogInterrupt_Load(object sender, EventArgs e)
        {
            _board = new cl_PCI3009();
            try
            {
                int retVal = _board.i_OpenBoardViaIndex(0);
                if (retVal != 0)
                    throw new Exception("i_OpenBoardViaIndex board index 0: error = " + retVal);
                // The handler is attached and the flag set before any channel can be started with
                // interrupts on.
                _board.e_EventHandlerDelegate += new cl_PCI3009.v_EventHandlerDelegate(v_Interrupt);
                _board.b_EventHandlerInitialised = 1;
                // Default selections: channel 0, TIMER, the first time base and SET_LOW.
                timerCounterWatchdogComboBox.SelectedIndex = 0;
                modeComboBox.SelectedIndex = 1;
                timeBaseComboBox.SelectedIndex = 0;
                outputActionComboBox.SelectedIndex = 0;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Without an open board no handler could work, so the form closes.
                this.Close();
            }     
        }

        /// <summary>
        /// The members are taken in declaration order, which is the order of the combo entries, so
        /// an index gives the member its entry names. An index past the last member, or -1 from an
        /// empty selection, throws.
        /// </summary>
        private long getEnumValue<T>(int index) 
        {
            return Convert.ToInt64(typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)[index].GetValue(null));
        }

        private void timerDisplayTimer_Tick(object sender, EventArgs e)
        {
            int retVal = 0;
            long value = 0;
            byte dwn = 0, trg = 0, opState = 0, digitalOutputs = 0;
            try
            {
                // Only channel 2 in mode index 0 (WATCHDOG) reads the digital outputs; otherwise
                // digitalOutputs stays 0 and shows as "0".
                if ((timerCounterWatchdogComboBox.SelectedIndex == 2) && (modeComboBox.SelectedIndex == 0)) 
                    //Check WATCHDOG digital outputs
                {
                    retVal = _board.i_DigitalOutputReadAll(ref digitalOutputs);
                    if (retVal != 0)
                        throw new Exception("i_DigitalOutputReadAll: Error = " + retVal);
                }

                // The channel index is the combo's index, which stays fixed while running because
                // the Initialisation group is disabled.
                retVal = _board.i_TmrCptWatGetStatus((byte)timerCounterWatchdogComboBox.SelectedIndex,
                    ref value, ref dwn, ref trg, ref opState);
                if (retVal != 0)
                    throw new Exception("i_TmrCptWatGetStatus: Error = " + retVal);

                timerValueLabel.Text = value.ToString();
                timerDownStatusLabel.Text = dwn.ToString();
                timerTriggerStateLabel.Text = trg.ToString();
                timerOutputStateLabel.Text = opState.ToString();
                // Shown in hex, so 15 appears as "F".
                timerDigitalOutputsLabel.Text = digitalOutputs.ToString("X");
                timerInterruptCounterLabel.Text = interruptCounter[timerCounterWatchdogComboBox.SelectedIndex].ToString();
            }
            catch (Exception ex)
            {
                // Polling stops, so a failing read shows one box and not one each tick; Start
                // polls again.
                timerDisplayTimer.Stop();
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            // Disabling the Initialisation group keeps channel, mode and the interrupt box
            // unchanged during a run, so Stop, Trigger and the ticks address the same channel and
            // Stop's interrupt check matches Start's.
            initGroupBox.Enabled = false;
            startButton.Enabled = false;
            stopButton.Enabled = true;
            triggerButton.Enabled = true;

            int retVal = 0;
            try
            {
                // The board interrupt routine must be set before the channel is initialised with
                // interrupts enabled.
                if (interruptCheckBox.Checked == true)
                {
                    retVal = _board.i_SetBoardIntRoutine();
                    if (retVal != 0)
                        throw new Exception("i_SetBoardIntRoutine: Error = " + retVal);
                }

                // The time base is passed as its combo index (0 for us, 1 for ms, 2 for s); the
                // reload value comes from a control limited to 1..65535.
                retVal = _board.i_TmrCptWatInit((byte)timerCounterWatchdogComboBox.SelectedIndex,
                    getEnumValue<Functionality>(modeComboBox.SelectedIndex), (long)reloadValueUP.Value,
                    (byte)timeBaseComboBox.SelectedIndex, getEnumValue<Output>(outputActionComboBox.SelectedIndex),
                    (byte)(interruptCheckBox.Checked ? 1 : 0));
                if (retVal != 0)
                    throw new Exception("i_TmrCptWatInit: Error = " + retVal);

                retVal = _board.i_TmrCptWatEnable((byte)timerCounterWatchdogComboBox.SelectedIndex);
                if (retVal != 0)
                    throw new Exception("i_TmrCptWatEnable: Error = " + retVal);

                // Polling starts once the channel runs.
                timerDisplayTimer.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            initGroupBox.Enabled = true;
            startButton.Enabled = true;
            stopButton.Enabled = false;
            triggerButton.Enabled = false;

            int retVal = 0;
            // Polling stops before the board calls, so no tick reads the channel even if disabling
            // fails.
            timerDisplayTimer.Stop();
            try 
            {
                if (interruptCheckBox.Checked == true)
                {
                    retVal = _board.i_ResetBoardIntRoutine();
                    if (retVal != 0)
                        throw new Exception("i_ResetBoardIntRoutine: Error = " + retVal);
                }
                
                retVal = _board.i_TmrCptWatDisable((byte)timerCounterWatchdogComboBox.SelectedIndex);
                if (retVal != 0)
                    throw new Exception("i_TmrCptWatDisable: Error = " + retVal);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }          
        }

        private void triggerButton_Click(object sender, EventArgs e)
        {
            try
            {
                int retVal = _board.i_TmrCptWatTrigger((byte)timerCounterWatchdogComboBox.SelectedIndex);
                if (retVal != 0)
                    throw new Exception("i_TmrCptWatTrigger: Error = " + retVal);

                if ((timerCounterWatchdogComboBox.SelectedIndex == 2) && (modeComboBox.SelectedIndex == 0)) //Set all WATCHDOG digital outputs
                {
                    // Writing 15 sets the four lowest output bits; the labels are enabled so the
                    // watchdog's effect on them can be seen in the next ticks.
                    retVal = _board.i_DigitalOutputWriteAll(15);
                    if (retVal != 0)
                        throw new Exception("i_DigitalOutputWriteAll: Error = " + retVal);
                    digitalOutputsLabel.Enabled = true;
                    timerDigitalOutputsLabel.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
