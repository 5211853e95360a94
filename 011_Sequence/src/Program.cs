/*
 * Runs a console acquisition of analog input sequences on a PCI3009 board. Main opens the board
 * and installs its interrupt routine, then prompts for the input mode, the channel list, each
 * channel's polarity and gain, the sequence timing and the hardware trigger, and passes each
 * answer to the driver; each step runs only if every earlier step returned 0. Once the sequence
 * starts, v_Interrupt is called through the board's event delegate. It either copies one block of
 * values into the shared queue or sets b_Stop. Main's loop drains the queue, converts each block
 * to real values, and shows and logs them until b_Stop is set or a key is pressed. Teardown stops
 * and releases the sequence, disables the trigger, removes the interrupt routine and closes the
 * board, in that order.
 */
using System;
using System.IO;
using System.Collections.Concurrent;

using PCI3009_NET;
using Utils;

namespace Sequence
{
    /// <summary>
    /// All state is static. The one instance Main creates exists only so that its constructor can
    /// attach v_Interrupt to the board's event delegate.
    /// </summary>
    class Program
    {
        /// <summary>
        /// The single board object used by Main, the constructor call and v_Interrupt, so the
        /// handler reads data from the same board that Main configured.
        /// </summary>
        static PCI3009_NET.cl_PCI3009 PCI3009 = new PCI3009_NET.cl_PCI3009();

        /// <summary>
        /// This queue holds raw data blocks filled by the interrupt handler and drained by the main
        /// loop. The two run on different threads, so the queue is a concurrent one.
        /// </summary>
        static ConcurrentQueue<ushort[]> interruptValues = new ConcurrentQueue<ushort[]>();

        /// <summary>
        /// Stop reason shared between v_Interrupt, which sets it, and Main's loop, which runs while
        /// it is 0. The final report maps 1 to a driver FIFO overflow, 2 to a PLD FIFO overflow and
        /// 3 to a data read error. No shown code sets it back to 0.
        /// </summary>
        static byte b_Stop = 0;
        /// <summary>
        /// Number of ushort values in one interrupt's block, equal to sequences per interrupt times
        /// sequence size. Main must set it before the sequence starts, because v_Interrupt sizes
        /// its read buffer from it.
        /// </summary>
        static uint numberOfValuesPerInterrupt = 0;

        /// <summary>
        /// Main passes in the static board field, so the handler is attached to the same object it
        /// later reads from. Main creates the instance before the board is opened.
        /// </summary>
        public Program(cl_PCI3009 PCI3009)
        {
            // A delegate += adds one more subscriber, so each extra Program instance would call
            // v_Interrupt one more time per event.
            PCI3009.e_EventHandlerDelegate += new cl_PCI3009.v_EventHandlerDelegate(v_Interrupt);
            PCI3009.b_EventHandlerInitialised = 1;
        }

        /// <summary>
        /// Decides the outcome of each board event from its source and mask. Source 5 with mask 1
        /// and source 0 with mask 8 are overflow stops. Source 0 with mask 4 carries a data block.
        /// Any other combination changes nothing but still reaches the final stop check.
        /// </summary>
        static void v_Interrupt(object sender, cl_PCI3009.cl_EventHandlerArgs e)
        {
            // Recorded as stop reason 1, which Main reports as a driver FIFO overflow.
            if ((e.dw_InterruptSrc == 5) && (e.dw_InterruptMask == 1))
            {
                b_Stop = 1;
            }
            else if (e.dw_InterruptSrc == 0)
            {
                if (e.dw_InterruptMask == 8)
                {
                    // Stop reason 2, reported by Main as a PLD FIFO overflow.
                    b_Stop = 2;
                }
                else if (e.dw_InterruptMask == 4)
                {
                    // The requested count is twice the value count, which is the byte size of the
                    // ushort buffer below. Example: 4 sequences per interrupt times a 3-channel
                    // sequence gives 12 values, so 24 is requested into a 12-element buffer.
                    uint dw_NumberOfData = numberOfValuesPerInterrupt * 2;
                    // A new array is allocated for every block, so an array already in the queue
                    // is never overwritten by a later read while Main still holds it.
                    ushort[] ptr_w_Data = new ushort[numberOfValuesPerInterrupt];
                    int resultFunction = PCI3009.ReadSequenceData(dw_NumberOfData, ptr_w_Data);
                    // A return below the requested amount counts as a read error: the block is
                    // dropped, not queued, and stop reason 3 is set.
                    if (resultFunction < dw_NumberOfData)
                    {
                        b_Stop = 3;
                    }
                    else
                    {
                        // Only complete blocks reach the queue, so every block Main dequeues has
                        // numberOfValuesPerInterrupt values, a whole number of sequences.
                        interruptValues.Enqueue(ptr_w_Data);
                    }
                }
            }

            // The sequence is stopped here, as soon as any stop reason is known, instead of
            // waiting for Main's loop to notice b_Stop. Main calls the stop function again during
            // teardown and prints only that later result.
            if (b_Stop != 0)
            {
                PCI3009.i_AnalogInputStopSequence();
            }

            return;
        }


        /// <summary>
        /// Asks the user for every sequence and trigger setting and writes the driver constants
        /// back through the ref parameters. Values that a menu choice makes unnecessary, such as
        /// the delay or trigger details, are left exactly as the caller passed them in. Each prompt
        /// repeats until its entry parses and is within range.
        /// </summary>
        static void v_GetAndSetUserSequenceConfiguration(ref byte pb_ConvertTimeUnit, ref ushort pw_ConvertTime, ref byte pb_DelayMode, ref byte pb_DelayTimeUnit, ref ushort pw_DelayTime, ref uint pdw_NumberOfSequence, ref byte pb_UseDMA, ref uint pdw_NumberOfSequenceForEachInterrupt, ref byte pb_HardwareTriggerAction, ref byte pb_HardwareTriggerLevel, ref uint pdw_HardwareTriggerCount, ref uint pdw_HardwareTriggerCycleCount)
        {
            // These label arrays are indexed directly by the validated menu choice, so each menu's
            // numbering must match its array's order.
            string[] pc_DelayMode  = { "Not used", "Delay mode 1", "Delay mode 2" };
            string[] pc_TimeUnits = { "us", "ms" };
            string[] pc_HardwareTriggerAction = { "No trigger", "One shot acquisition", "Series of acquisitions" };
            string[] pc_HardwareTriggerLevel = { "Low", "High", "Low and high" };

            int _Tmp = 0;
            uint _Count = 0;
            uint _LowLimit = 0;
            string _Buffer;

            //
            // Get convert time unit and convert time
            //

            Console.Write("\nSelect the convert time unit (0: us / 1: ms): ");
            // Text that does not parse becomes 2, which fails the 0-or-1 test, so the prompt
            // simply waits for another entry.
            do
            {
                _Buffer = Console.ReadLine();
                if (!int.TryParse(_Buffer, out _Tmp))
                    _Tmp = 2;

            } while ((_Tmp != 0) && (_Tmp != 1));
            // Safe indexing: the loop has already restricted _Tmp to 0 or 1.
            Console.Write(pc_TimeUnits[_Tmp]);
            // The unit choice also sets _LowLimit, 10 for microseconds and 1 for milliseconds,
            // which the next prompt displays.
            switch (_Tmp)
            {
                case 0:
                    pb_ConvertTimeUnit = cl_PCI3009.PCI3009_MICRO_SECOND;
                    _LowLimit = 10;
                    break;
                case 1:
                    pb_ConvertTimeUnit = cl_PCI3009.PCI3009_MILLI_SECOND;
                    _LowLimit = 1;
                    break;
            }

            Console.Write("\nSelect the convert time ({0} - 65535): ", _LowLimit);
            // Unparsable text becomes 65536 so it falls outside the range. Only 1 through 65535
            // leaves the loop, so the ushort cast below cannot wrap.
            do
            {
                _Buffer = Console.ReadLine();
                if (!int.TryParse(_Buffer, out _Tmp))
                    _Tmp = 65536;
            } while ((_Tmp <= 0) || (_Tmp > 65535));
            pw_ConvertTime = (ushort)_Tmp;

            //
            // Get delay mode
            //

            Console.Write("\nSelect delay mode: ");
            Console.Write("\n0) Not used");
            Console.Write("\n1) Mode 1");
            Console.Write("\n2) Mode 2");
            // Unparsable text becomes 3, outside the three menu entries, so the prompt repeats.
            do
            {
                _Buffer = Console.ReadLine();
                if (!int.TryParse(_Buffer, out _Tmp))
                    _Tmp = 3;
            } while ((_Tmp != 0) && (_Tmp != 1) && (_Tmp != 2));
            Console.Write(pc_DelayMode[_Tmp]);
            // Choice 0 stores a plain 0, and choices 1 and 2 store the driver's delay mode
            // constants.
            switch (_Tmp)
            {
                case 0:
                    pb_DelayMode = 0;
                    break;
                case 1:
                    pb_DelayMode = cl_PCI3009.PCI3009_DELAY_MODE_1;
                    break;
                case 2:
                    pb_DelayMode = cl_PCI3009.PCI3009_DELAY_MODE_2;
                    break;
            }

            //
            // Get delay time unit and delay time if delay mode is used else set delay time to 0
            //

            if (_Tmp != 0)
            {
                // Reached only when a delay mode was chosen, because _Tmp still holds the delay
                // mode menu choice at this point. Delay mode 0 skips this block, so the delay unit
                // and delay time keep the values Main passed in, which are zero.
                Console.Write("\nSelect the delay time unit (0: us / 1: ms): ");
                do
                {
                    _Buffer = Console.ReadLine();
                    if (!int.TryParse(_Buffer, out _Tmp))
                        _Tmp = 2;

                } while ((_Tmp != 0) && (_Tmp != 1));
                Console.Write(pc_TimeUnits[_Tmp]);
                switch (_Tmp)
                {
                    case 0:
                        pb_DelayTimeUnit = cl_PCI3009.PCI3009_MICRO_SECOND;
                        _LowLimit = 10;
                        break;
                    case 1:
                        pb_DelayTimeUnit = cl_PCI3009.PCI3009_MILLI_SECOND;
                        _LowLimit = 1;
                        break;
                }

                Console.Write("\nSelect the delay time ({0} - 65535): ", _LowLimit);
                // Same parsing rule as the convert time: out-of-range or unparsable entries repeat
                // the prompt, and the accepted range 1 to 65535 fits a ushort.
                do
                {
                    _Buffer = Console.ReadLine();
                    if (!int.TryParse(_Buffer, out _Tmp))
                        _Tmp = 65536;
                } while ((_Tmp <= 0) || (_Tmp > 65535));
                pw_DelayTime = (ushort)_Tmp;
            }

            //
            // Get number of sequence
            //

            Console.Write("\nNumber of sequence: ");
            Console.Write("\n0: Continuous mode");
            Console.Write("\n>0: Number of sequnces");
            // If the text does not parse, _Count is left at 0, which the prompt above describes as
            // continuous mode.
            do
            {
                _Buffer = Console.ReadLine();
                if (!uint.TryParse(_Buffer, out _Count))
                    _Count = 0;

            } while ((_Count <= 0) && (_Count > uint.MaxValue));
            pdw_NumberOfSequence = _Count;

            //
            // Always use DMA mode
            //

            pb_UseDMA = 1;

            //
            // Get number of sequences for each interrupt
            //

            Console.Write("\nNumber of sequence to do before generating an interrupt: ");
            // Repeats until a positive whole number parses. Main multiplies this count by the
            // sequence size to get the number of values per interrupt.
            do
            {
                _Buffer = Console.ReadLine();
                if (!uint.TryParse(_Buffer, out _Count))
                    _Count = 0;

            } while ((_Count <= 0) || (_Count > uint.MaxValue));
            pdw_NumberOfSequenceForEachInterrupt = _Count;

            //
            // Hardware trigger configuration
            //

            Console.Write("\nTrigger action: ");
            Console.Write("\n0) Disable trigger");
            Console.Write("\n1) One shot trigger");
            Console.Write("\n2) Series trigger");
            // The 0-to-2 loop bound makes the pc_HardwareTriggerAction lookup below safe.
            do
            {
                _Buffer = Console.ReadLine();
                if (!int.TryParse(_Buffer, out _Tmp))
                    _Tmp = 3;
            } while ((_Tmp != 0) && (_Tmp != 1) && (_Tmp != 2));
            Console.Write(pc_HardwareTriggerAction[_Tmp]);
            // Menu choice 2 (a series of acquisitions) is passed to the driver as 0x11. Choices 0
            // and 1 are passed unchanged.
            switch (_Tmp)
            {
                case 0:
                    pb_HardwareTriggerAction = 0;
                    break;
                case 1:
                    pb_HardwareTriggerAction = cl_PCI3009.PCI3009_ONE_SHOT_TRIGGER;
                    break;
                case 2:
                    pb_HardwareTriggerAction = cl_PCI3009.PCI3009_TRIGGER_START_A_SERIES;
                    break;
            }

            // Level, count and cycle count are asked only when a trigger action is enabled.
            // Otherwise they stay at the caller's values, which are zero from Main.
            if(pb_HardwareTriggerAction != 0)
            {
                Console.Write("\nTrigger level: ");
                Console.Write("\n0) Low");
                Console.Write("\n1) High");
                Console.Write("\n2) Low and high");
                do
                {
                    _Buffer = Console.ReadLine();
                    if (!int.TryParse(_Buffer, out _Tmp))
                        _Tmp = 3;
                } while ((_Tmp != 0) && (_Tmp != 1) && (_Tmp != 2));
                Console.Write(pc_HardwareTriggerLevel[_Tmp]);
                // Maps menu choices 0, 1 and 2 to the driver's low, high and both-edges level
                // constants.
                switch (_Tmp)
                {
                    case 0:
                        pb_HardwareTriggerLevel = cl_PCI3009.PCI3009_LOW_FRONT;
                        break;
                    case 1:
                        pb_HardwareTriggerLevel = cl_PCI3009.PCI3009_HIGH_FRONT;
                        break;
                    case 2:
                        pb_HardwareTriggerLevel = cl_PCI3009.PCI3009_LOW_HIGH_FRONT;
                        break;
                }

                Console.Write("Set the number of trigger signals to count before the action occur (1 - 65535): ");
                // Zero, unparsable text and anything above 65535 all repeat the prompt, so the
                // count stored is 1 through 65535.
                do
                {
                    _Buffer = Console.ReadLine();
                    if (!uint.TryParse(_Buffer, out _Count))
                        _Count = 0;

                } while ((_Count <= 0) || (_Count > 65535));
                pdw_HardwareTriggerCount = _Count;

                Console.Write("Set the number of sequences cycles to trigger (1 - 65535): ");
                // Same 1 to 65535 rule for the number of sequence cycles.
                do
                {
                    _Buffer = Console.ReadLine();
                    if (!uint.TryParse(_Buffer, out _Count))
                        _Count = 0;

                } while ((_Count <= 0) || (_Count > 65535));
                pdw_HardwareTriggerCycleCount = _Count;
            }
        }

        /// <summary>
        /// Asks for the sequence length and then one channel per sequence index, writing the
        /// channels into the caller's array. The array needs at least as many entries as the
        /// channel count, 16 at most, which is the size of Main's array. The mode argument decides
        /// whether 8 or 16 channels are offered.
        /// </summary>
        static void v_ChannelListSelection(byte b_SingleDiffMode, ref byte pb_SequenceSize, byte[] pb_ChannelSequence)
        {
            byte _i;
            ushort _MaxChannel;
            ushort _LowLimit, _HightLimit;
            int _Tmp;

            string _Buffer;

            //
            // Max sequence can be number of analog input channel
            //

            _MaxChannel = (b_SingleDiffMode == cl_PCI3009.PCI3009_DIFF) ? (ushort)8 : (ushort)16;
            // _MaxChannel is 8 in differential mode and 16 otherwise, so valid channel numbers are
            // 0 through _MaxChannel minus 1. Example: differential mode accepts 0 to 7.
            _LowLimit = 0;
            _HightLimit = (ushort)(_MaxChannel-1);
            _Tmp = 0;

            Console.Write("\nNumber of analog input channel(s) = {0}", _MaxChannel);
            Console.Write("\nMax sequence size = {0}\n", _MaxChannel);

            //
            // Get Sequence size
            //

            Console.Write("\nSequence size selection: ");
            // Unparsable text becomes _MaxChannel plus 1 so it fails the range test. Example: in
            // differential mode, entering 9 or 0 asks again, while 1 through 8 is accepted as the
            // sequence size.
            do
            {
                _Buffer = Console.ReadLine();
                if (!int.TryParse(_Buffer, out _Tmp))
                    _Tmp = _MaxChannel + 1;
            } while ((_Tmp == 0) || (_Tmp > _MaxChannel));
            pb_SequenceSize = (byte)_Tmp;

            //
            // Channel selection for each sequence index
            //
            Console.Write("\n");
            // An invalid channel repeats the same index: _i-- undoes the loop's _i++. At index 0,
            // the byte wraps from 0 to 255, and the increment brings it back to 0.
            for (_i = 0; _i < pb_SequenceSize; _i++)
            {
                Console.Write("Sequence index {0} channel selection : ", _i);
                _Buffer = Console.ReadLine();
                if (!int.TryParse(_Buffer, out _Tmp))
                    _Tmp = _MaxChannel + 1;
                // Unparsable text is mapped to _MaxChannel plus 1, which is above _HightLimit and
                // therefore rejected the same way as an out-of-range number.
                if ((_Tmp < _LowLimit) || (_Tmp > _HightLimit))
                    _i--;
                else
                    pb_ChannelSequence[_i] = (byte)_Tmp;
            }
            return;
        }

        /// <summary>
        /// Prompts for one channel's polarity and gain and writes the driver constants through the
        /// ref parameters. Main calls it once for each sequence index, so the same channel can be
        /// asked about more than once.
        /// </summary>
        public static void v_GetChannelConfiguration(byte b_Channel, ref byte pb_Polarity, ref byte pb_Gain)
        {
            string[] pc_Gains = { "Gain 1", "Gain 2", "Gain 5", "Gain 10" };
            string[] pc_Polarity = { "Unipolar", "Bipolar" };
            int _Tmp = 0;
            string _Buffer;

            Console.Write("\n\nChannel {0} configuration", b_Channel);

            //
            // Set polarity
            //

            Console.Write("\nPolarity selection (0: unipolar / 1: bipolar): ");
            // Unparsable text becomes 2, so only 0 (unipolar) or 1 (bipolar) ends the prompt.
            do
            {
                _Buffer = Console.ReadLine();
                if (!int.TryParse(_Buffer, out _Tmp))
                    _Tmp = 2;
            } while ((_Tmp != 0) && (_Tmp != 1));
            Console.Write(pc_Polarity[_Tmp]);
            switch (_Tmp)
            {
                case 0:
                    pb_Polarity = cl_PCI3009.PCI3009_UNIPOLAR;
                    break;
                case 1:
                    pb_Polarity = cl_PCI3009.PCI3009_BIPOLAR;
                    break;
            }


            //
            // Set gain
            //

            Console.Write("\nGain selection: ");
            Console.Write("\n0) Gain 1");
            Console.Write("\n1) Gain 2");
            Console.Write("\n2) Gain 5");
            Console.Write("\n3) Gain 10");
            // Unparsable text becomes 4, one past the last menu entry, so only choices 0 to 3 end
            // the prompt, and the pc_Gains lookup stays in range.
            do
            {
                _Buffer = Console.ReadLine();
                if (!int.TryParse(_Buffer, out _Tmp))
                    _Tmp = 4;
            } while ((_Tmp != 0) && (_Tmp != 1) && (_Tmp != 2) && (_Tmp != 3));
            Console.Write("\n{0}", pc_Gains[_Tmp]);
            // Menu positions 0 to 3 map to gain factors 1, 2, 5 and 10 in the driver's constants.
            switch (_Tmp)
            {
                case 0:
                    pb_Gain = cl_PCI3009.PCI3009_1_GAIN;
                    break;
                case 1:
                    pb_Gain = cl_PCI3009.PCI3009_2_GAIN;
                    break;
                case 2:
                    pb_Gain = cl_PCI3009.PCI3009_5_GAIN;
                    break;
                case 3:
                    pb_Gain = cl_PCI3009.PCI3009_10_GAIN;
                    break;
            }
        }

        /// <summary>
        /// Drives the whole acquisition. Each setup stage runs only while i_ReturnCode is still 0,
        /// so the first driver error skips all later setup and the acquisition loop. Teardown still
        /// runs after such an error, with its own return codes printed as they occur. If opening
        /// the board fails, the program closes the board and returns at once.
        /// </summary>
        static void Main(string[] args)
        {
            int i_ReturnCode = 0;

            byte b_BoardOpened = 0;
            byte b_IntRoutineSet = 0;

            byte b_SingleDiff = 0;

            byte b_SequenceSize = 0;
            byte b_SequencePolarity = 0;
            byte b_SequenceGain = 0;
            ushort i;

            string s_Input;

            byte b_ConvertTimeUnit = 0;
            ushort w_ConvertTime = 0;
            byte b_DelayMode = 0;
            byte b_DelayTimeUnit = 0;
            ushort w_DelayTime = 0;
            uint dw_NumberOfSequence = 0;
            byte b_UseDMA = 0;
            uint dw_NumberOfSequenceForEachInterrupt = 0;
            byte b_HardwareTriggerAction = 0;
            byte b_HardwareTriggerLevel = 0;
            uint dw_HardwareTriggerCount = 0;
            uint dw_HardwareTriggerCycleCount = 0;

            // Sixteen entries cover the largest sequence, one index per channel in single-ended
            // mode.
            byte[] pb_SequenceChannel = new byte[16];

            // Creating the instance attaches v_Interrupt to the board's event delegate before the
            // board is opened and before the interrupt routine is installed.
            Program NewInterruptEventHandler = new Program(PCI3009);

            Console.Write("\nRead analog inputs with sequence.");

            // On failure the board is closed right away and the program returns, so none of the
            // teardown below runs on that path.
            if (!Utils.Utils.openBoard(PCI3009))
            {
                // A step of openBoard after the open may have failed, so the board is closed.
                PCI3009.i_CloseBoard();
                Console.ReadKey();
                return;
            }
            // From here on, the close step at the end of Main runs on every path.
            b_BoardOpened = 1;

            //
            // Install the interrupt handler
            //

            if (i_ReturnCode == 0)
            {
                // A successful install sets b_IntRoutineSet. That flag gates both the acquisition
                // loop and the later reset of the interrupt routine.
                i_ReturnCode = PCI3009.i_SetBoardIntRoutineNew();

                switch (i_ReturnCode)
                {
                    case 0:
                        Console.Write("\ni_SetBoardIntRoutineNew OK");
                        b_IntRoutineSet = 1;
                        break;
                    case -1:
                        Console.Write("\ni_SetBoardIntRoutineNew: The handle parameter of the board is wrong");
                        break;
                    case -2:
                        Console.Write("\ni_SetBoardIntRoutineNew: Function call level error");
                        break;
                    case -3:
                        Console.Write("\ni_SetBoardIntRoutineNew: Wrong calling mode");
                        break;
                    case -4:
                        Console.Write("\ni_SetBoardIntRoutineNew: Interrupt function already installed for this board");
                        break;
                    case -5:
                        Console.Write("\ni_SetBoardIntRoutineNew: Interrupt installation error");
                        break;
                    default:
                        Console.Write("\ni_SetBoardIntRoutineNew: Error = {0}", i_ReturnCode);
                        break;
                }
            }

            //
            // Initialise the board mode
            //

            if (i_ReturnCode == 0)
            {
                // The value 3 is outside both menu entries, so the loop below keeps prompting
                // until 0 or 1 parses as a byte.
                b_SingleDiff = 3;

                Console.Write("\nSelect the analog input mode (0: Single / 1: Differential): ");
                do
                {
                    s_Input = Console.ReadLine();
                    if (!byte.TryParse(s_Input, out b_SingleDiff))
                        b_SingleDiff = 3;

                } while ((b_SingleDiff != 0) && (b_SingleDiff != 1));

                // The chosen mode is also passed to v_ChannelListSelection, where it sets how many
                // channels are offered.
                i_ReturnCode = PCI3009.i_AnalogInputInitMode(b_SingleDiff);
                switch (i_ReturnCode)
                {
                    case 0:
                        Console.Write("\ni_AnalogInputInitMode OK");
                        break;
                    case -1:
                        Console.Write("\ni_AnalogInputInitMode: The handle parameter of the board is wrong");
                        break;
                    case -2:
                        Console.Write("\ni_AnalogInputInitMode: Wrong single/diff mode");
                        break;
                    case -3:
                        Console.Write("\ni_AnalogInputInitMode: A conversion is already started");
                        break;
                    default:
                        Console.Write("\ni_AnalogInputInitChannel: Error = {0}", i_ReturnCode);
                        break;
                }

            }

            //
            // Initialise all channel selected
            //

            if (i_ReturnCode == 0)
            {
                i = 0;

                // Fills b_SequenceSize and the first b_SequenceSize entries of pb_SequenceChannel.
                // Entries past that size stay 0 and are not used.
                v_ChannelListSelection(b_SingleDiff, ref b_SequenceSize, pb_SequenceChannel);

                // The loop also stops at the first channel the driver rejects, so i_ReturnCode
                // carries that error into the following stages.
                for (i = 0; (i < b_SequenceSize) && (i_ReturnCode == 0); i++)
                {
                    if (pb_SequenceChannel[i] != 255)
                    {
                        // The polarity and gain variables are shared across iterations and
                        // overwritten for each index. A channel listed twice is asked about and
                        // initialised twice, and the second answers are the ones passed last.
                        v_GetChannelConfiguration(pb_SequenceChannel[i], ref b_SequencePolarity, ref b_SequenceGain);

                        if (i_ReturnCode == 0)
                        {
                            i_ReturnCode = PCI3009.i_AnalogInputInitChannel(pb_SequenceChannel[i], b_SequenceGain, b_SequencePolarity);
                            switch (i_ReturnCode)
                            {
                                case 0:
                                    Console.Write("\ni_PCI3009_AnalogInputInitChannel OK");
                                    break;
                                case -1:
                                    Console.Write("\ni_PCI3009_AnalogInputInitChannel: The handle parameter of the board is wrong");
                                    break;
                                case -2:
                                    Console.Write("\ni_PCI3009_AnalogInputInitChannel: Wrong channel number");
                                    break;
                                case -3:
                                    Console.Write("\ni_PCI3009_AnalogInputInitChannel: Wrong gain");
                                    break;
                                case -4:
                                    Console.Write("\ni_PCI3009_AnalogInputInitChannel: Wrong polarity");
                                    break;
                                case -5:
                                    Console.Write("\ni_PCI3009_AnalogInputInitChannel: A conversion is already started");
                                    break;
                                default:
                                    Console.Write("\ni_PCI3009_AnalogInputInitChannel: error = {0}", i_ReturnCode);
                                    break;
                            }
                        }
                    }
                }
            }

            //
            // Set sequence parameters
            //

            if (i_ReturnCode == 0)
            {
                // All values are written back through the ref arguments. Settings that the user's
                // choices skip keep their zero initial values.
                v_GetAndSetUserSequenceConfiguration(ref b_ConvertTimeUnit, ref w_ConvertTime, ref b_DelayMode, ref b_DelayTimeUnit, ref w_DelayTime, ref dw_NumberOfSequence, ref b_UseDMA, ref dw_NumberOfSequenceForEachInterrupt, ref b_HardwareTriggerAction, ref b_HardwareTriggerLevel, ref dw_HardwareTriggerCount, ref dw_HardwareTriggerCycleCount);

                // The trigger is configured before the sequence is set up. An action of 0 disables
                // it, in which case the level and counts are still their zero defaults.
                i_ReturnCode = PCI3009.i_AnalogInputEnableDisableHardwareTrigger(b_HardwareTriggerAction, b_HardwareTriggerLevel, dw_HardwareTriggerCount, dw_HardwareTriggerCycleCount);
                switch (i_ReturnCode)
                {
                    case 0:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger OK");
                        break;
                    case -1:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger: The handle parameter of the board is wrong");
                        break;
                    case -2:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger: Wrong hardware trigger action selection");
                        break;
                    case -3:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger: Wrong hardware trigger level selection");
                        break;
                    case -4:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger: Wrong hardware trigger count value");
                        break;
                    case -5:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger: Wrong trigger cycle count value");
                        break;
                    case -6:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger: A conversion is already started");
                        break;
                    default:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger: error = {0}", i_ReturnCode);
                        break;
                }
            }

            if (i_ReturnCode == 0)
            {
                // Must be set before the sequence starts, because v_Interrupt uses it for every
                // block. Example: 10 sequences per interrupt with a 4-channel sequence gives 40
                // values, so the handler requests 80 into a 40-element buffer.
                numberOfValuesPerInterrupt = dw_NumberOfSequenceForEachInterrupt * b_SequenceSize;

                // Receives the whole channel array. The size argument tells the driver how many of
                // its entries form the sequence.
                i_ReturnCode = PCI3009.i_AnalogInputInitSequence(b_SequenceSize, pb_SequenceChannel, b_ConvertTimeUnit,
                      w_ConvertTime, b_DelayMode, b_DelayTimeUnit, w_DelayTime, dw_NumberOfSequence, b_UseDMA, dw_NumberOfSequenceForEachInterrupt);
                switch (i_ReturnCode)
                {
                    case 0:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence OK");
                        break;
                    case -1:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: The handle parameter of the board is wrong");
                        break;
                    case -2:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channels number selection");
                        break;
                    case -3:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 0 number");
                        break;
                    case -4:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 0 not initialised");
                        break;
                    case -5:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 1 number");
                        break;
                    case -6:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 1 not initialised");
                        break;
                    case -7:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 2 number");
                        break;
                    case -8:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 2 not initialised");
                        break;                    
                    case -9:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 3 number");
                        break;
                    case -10:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 3 not initialised");
                        break;
                    case -11:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 4 number");
                        break;
                    case -12:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 4 not initialised");
                        break;
                    case -13:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 5 number");
                        break;
                    case -14:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 5 not initialised");
                        break;
                    case -15:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 6 number");
                        break;
                    case -16:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 6 not initialised");
                        break;
                    case -17:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 7 number");
                        break;
                    case -18:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 7 not initialised");
                        break;
                    case -19:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 8 number");
                        break;
                    case -20:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 8 not initialised");
                        break;
                    case -21:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 9 number");
                        break;
                    case -22:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 9 not initialised");
                        break;
                    case -23:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 10 number");
                        break;
                    case -24:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 10 not initialised");
                        break;
                    case -25:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 11 number");
                        break;
                    case -26:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 11 not initialised");
                        break;
                    case -27:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 12 number");
                        break;
                    case -28:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 12 not initialised");
                        break;
                    case -29:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 13 number");
                        break;
                    case -30:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 13 not initialised");
                        break;
                    case -31:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 14 number");
                        break;
                    case -32:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 14 not initialised");
                        break;
                    case -33:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong channel index 15 number");
                        break;
                    case -34:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Channel index 15 not initialised");
                        break;
                    case -35:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong convert time unit");
                        break;
                    case -36:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong convert time");
                        break;
                    case -37:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong delay mode");
                        break;
                    case -38:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong delay time unit");
                        break;
                    case -39:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong delay time");
                        break;
                    case -40:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong DMA mode");
                        break;
                    case -41:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Wrong number of sequence value for each interrupt");
                        break;
                    case -42:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Conversion is already started");
                        break;
                    case -43:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Scatter gather memory allocation error");
                        break;
                    case -44:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: Scatter gather list descriptor creation error");
                        break;
                    default:
                        Console.Write("\ni_PCI3009_AnalogInputInitSequence: error = {0}", i_ReturnCode);
                        break;
                }
            }

            //
            // Start analog input acquisition sequence
            //

            if (i_ReturnCode == 0)
            {
                // Once this returns 0, the acquisition is running, and v_Interrupt can begin
                // queuing blocks or setting b_Stop.
                i_ReturnCode = PCI3009.i_AnalogInputStartSequence();
                switch (i_ReturnCode)
                {
                    case 0:
                        Console.Write("\ni_PCI3009_AnalogInputStartSequence OK");
                        break;
                    case -1:
                        Console.Write("\ni_PCI3009_AnalogInputStartSequence: The handle parameter of the board is wrong");
                        break;
                    case -2:
                        Console.Write("\ni_PCI3009_AnalogInputStartSequence: Sequence not initialised");
                        break;
                    case -3:
                        Console.Write("\ni_PCI3009_AnalogInputStartSequence: Interrupt routine not installed see function i_PCI3009_SetBoardIntRoutine");
                        break;
                    case -4:
                        Console.Write("\ni_PCI3009_AnalogInputStartSequence: A conversion is already started");
                        break;
                    case -5:
                        Console.Write("\ni_PCI3009_AnalogInputStartSequence: Description list setting error");
                        break;
                    case -6:
                        Console.Write("\ni_PCI3009_AnalogInputStartSequence: Enable DMA transfer error");
                        break;
                    case -7:
                        Console.Write("\ni_PCI3009_AnalogInputStartSequence: Start DMA transfer error");
                        break;
                    case -8:
                        Console.Write("\ni_PCI3009_AnalogInputStartSequence: Enable DMA transfer interrupt error");
                        break;
                    default:
                        Console.Write("\ni_PCI3009_AnalogInputStartSequence: error = {0}", i_ReturnCode);
                        break;
                }
            }


            //
            // Loop until stop event
            //

            if ((i_ReturnCode == 0) && (b_IntRoutineSet == 1))
            {
                // Used only to label blocks in the file and on screen. It counts blocks that Main
                // has processed, not interrupts the board has raised.
                int interruptCounter = 0;
                // The false argument truncates any existing samples.txt in the working directory,
                // so each run starts a new file.
                using (StreamWriter w = new StreamWriter("samples.txt", false))
                {
                    Console.Clear();
                    // Ends when v_Interrupt sets a stop reason, when a conversion fails, or when a
                    // key is pressed.
                    while (b_Stop == 0)
                    {
                        // With nothing queued, the waiting text is redrawn at the top-left corner
                        // on every pass, and the key check follows.
                        if (interruptValues.Count == 0)
                        {
                            Console.SetCursorPosition(0, 0);
                            Console.Write("Waiting values");
                        }
                        else
                        {
                            w.WriteLine("\nInterrupt {0}", interruptCounter);
                            //
                            // Conversion DMA digital value to analog value
                            //
                            ushort[] w_Data;
                            // Main is the only code in this file that dequeues, so after a nonzero
                            // Count check the dequeue gets a block.
                            interruptValues.TryDequeue(out w_Data);
                            // Output buffer with one real value per raw value, sized from the
                            // block so it matches numberOfValuesPerInterrupt.
                            double[] d_BufferReal = new double[w_Data.Length];
                            ushort[] w_BufferDMA = new ushort[w_Data.Length];
                            w_Data.CopyTo(w_BufferDMA, 0);

                            // Converts the copy of the raw block into d_BufferReal, one real value
                            // per raw value, with the count taken from the block length.
                            i_ReturnCode = PCI3009.i_AnalogInputConvertDMADigitalToRealAnalogValuesNew((uint) w_Data.Length, w_BufferDMA, d_BufferReal);
                            // A conversion error leaves the loop with a nonzero i_ReturnCode. The
                            // blocks still in the queue are never written.
                            if (i_ReturnCode != 0)
                            {
                                Console.Write("\ni_AnalogInputConvertDMADigitalToRealAnalogValuesNew: error = {0}", i_ReturnCode);
                                break;
                            }

                            // Values are laid out sequence by sequence, so j modulo the sequence
                            // size gives the sequence index, which selects the channel label.
                            // Example: with size 3, j equal to 4 is index 1, so it is labelled
                            // pb_SequenceChannel[1].
                            for (int j = 0; j < w_Data.Length; j++)
                            {
                                // At the start of each sequence, the cursor returns to the top, so
                                // the console shows only the latest sequence written over the
                                // previous one. The file keeps every value.
                                if(j %  b_SequenceSize == 0)
                                {
                                    Console.SetCursorPosition(0, 0);
                                    Console.Write("\nInterrupt {0}", interruptCounter);
                                }
                                Console.Write("\nChannel[{0}] = {1:0.####}",pb_SequenceChannel[j% b_SequenceSize],d_BufferReal[j]);
                                // The file gets the same lines as the console, under the block
                                // header written before the conversion.
                                w.WriteLine("Channel[{0}] = {1:0.####}", pb_SequenceChannel[j % b_SequenceSize], d_BufferReal[j]);
                            }
                            interruptCounter++;
                        }
                        // The key that stops the loop is read, so the final key wait waits for a
                        // new one.
                        if (Console.KeyAvailable)
                        {
                            Console.ReadKey(true);
                            break;
                        }
                    }
                    w.Close();
                }
            }

            //
            // Stop reason
            //

            switch(b_Stop)
            {
                // Stop reason 0, which follows a key press or a conversion error, prints nothing
                // here.
                case 1:
                    Console.Write("\nDriver FIFO overflow");
                    break;
                case 2:
                    Console.Write("\nPLD FIFO overflow");
                    break;
                case 3:
                    Console.Write("\nReading data error");
                    break;
            }

            //
            // Stop sequence
            //

            i_ReturnCode = PCI3009.i_AnalogInputStopSequence();

            // The stop function runs on every path that reached this point, including when setup
            // failed before the start. Its return code is only printed, and later teardown steps
            // do not depend on it.
            switch (i_ReturnCode)
            {
                case 0:
                    Console.Write("\ni_PCI3009_AnalogInputStopSequence OK");
                    break;
                case -1:
                    Console.Write("\ni_PCI3009_AnalogInputStopSequence: The handle parameter of the board is wrong");
                    break;
                case -2:
                    Console.Write("\ni_PCI3009_AnalogInputStopSequence: Sequence not started");
                    break;
                case -3:
                    Console.Write("\ni_PCI3009_AnalogInputStopSequence: Disable the DMA transfer error");
                    break;
                case -4:
                    Console.Write("\ni_PCI3009_AnalogInputStopSequence: Abort the DMA transfer error");
                    break;
                case -5:
                    Console.Write("\ni_PCI3009_AnalogInputStopSequence: Stop the DMA transfer error");
                    break;
                case -6:
                    Console.Write("\ni_PCI3009_AnalogInputStopSequence: Reset descriptor list error");
                    break;
                default:
                    Console.Write("\ni_PCI3009_AnalogInputStopSequence: error = {0}", i_ReturnCode);
                    break;
            }

            //
            // Release sequence memory
            //

            i_ReturnCode = PCI3009.i_AnalogInputReleaseSequence();

            // i_ReturnCode now holds the release result, which alone decides whether the trigger
            // is disabled below.
            switch (i_ReturnCode)
            {
                case 0:
                    Console.Write("\ni_PCI3009_AnalogInputReleaseSequence OK");
                    break;
                case -1:
                    Console.Write("\ni_PCI3009_AnalogInputReleaseSequence: The handle parameter of the board is wrong");
                    break;
                case -2:
                    Console.Write("\ni_PCI3009_AnalogInputReleaseSequence: Sequence not initialised");
                    break;
                case -3:
                    Console.Write("\ni_PCI3009_AnalogInputReleaseSequence: Sequence acquisition started");
                    break;
                case -4:
                    Console.Write("\ni_PCI3009_AnalogInputReleaseSequence: Function call level error");
                    break;
                default:
                    Console.Write("\ni_PCI3009_AnalogInputReleaseSequence: error = {0}", i_ReturnCode);
                    break;
            }

            if (i_ReturnCode == 0)
            {
                // Action 0 disables the trigger. The earlier level and counts are passed back
                // unchanged.
                i_ReturnCode = PCI3009.i_AnalogInputEnableDisableHardwareTrigger(0, b_HardwareTriggerLevel, dw_HardwareTriggerCount, dw_HardwareTriggerCycleCount);
                switch (i_ReturnCode)
                {
                    case 0:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger OK");
                        break;
                    case -1:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger: The handle parameter of the board is wrong");
                        break;
                    case -2:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger: Wrong hardware trigger action selection");
                        break;
                    case -3:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger: Wrong hardware trigger level selection");
                        break;
                    case -4:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger: Wrong hardware trigger count value");
                        break;
                    case -5:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger: Wrong trigger cycle count value");
                        break;
                    case -6:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger: A conversion is already started");
                        break;
                    default:
                        Console.Write("\ni_PCI3009_AnalogInputEnableDisableHardwareTrigger: error = {0}", i_ReturnCode);
                        break;
                }
            }

            //
            // Reset interrupt handler
            //

            if (b_IntRoutineSet == 1)
            {
                // Runs only if the install succeeded, so a failed install is not followed by a
                // reset.
                i_ReturnCode = PCI3009.i_ResetBoardIntRoutine();
                switch (i_ReturnCode)
                {
                    case 0:
                        Console.Write("\ni_ResetBoardIntRoutine OK");
                        break;
                    case -1:
                        Console.Write("\ni_ResetBoardIntRoutine: The handle parameter of the board is wrong");
                        break;
                    case -2:
                        Console.Write("\ni_ResetBoardIntRoutine: Function call level error");
                        break;
                    case -3:
                        Console.Write("\ni_ResetBoardIntRoutine: Interrupt function nor installed for this board");
                        break;
                    default:
                        Console.Write("\ni_ResetBoardIntRoutine: Error = {0}", i_ReturnCode);
                        break;
                }
            }

            //
            // Close opened board
            //

            if (b_BoardOpened == 1)
            {
                // b_BoardOpened is 1 whenever this point is reached, because a failed open returns
                // earlier.
                i_ReturnCode = PCI3009.i_CloseBoard();
                switch (i_ReturnCode)
                {
                    case 0:
                        Console.Write("\ni_CloseBoard OK");
                        break;
                    case -1:
                        Console.Write("\ni_CloseBoard: The handle parameter of the board is wrong");
                        break;
                    default:
                        Console.Write("\ni_CloseBoard: Error = {0}", i_ReturnCode);
                        break;
                }
            }
            Console.Write("\nPress any key");
            // Keeps the console open so the teardown messages can be read. The key that ended the
            // acquisition loop was already read there, so this waits for a new key.
            Console.ReadKey();
        }
    }
}
