/*
 * Checks analog-input sequences in two ways: the Sequence sample driven in a terminal, and direct
 * cl_PCI3009 calls that set up a two-channel sequence, start it and collect its interrupt events.
 * The helper Sequence prepares the board and the event list. Each test then starts the acquisition
 * and waits on that list.
 */
using System.Collections.Generic;
using System.IO;
using PCI3009_NET;
using Xunit;

namespace PCI3009.Tests
{
    public class SequenceTests
    {
        /// <summary>
        /// Channel 1 has 1.25 V and channel 4 has -3 V. Results show them as 1.2499 and -3.0001, or
        /// within three decimals through the legacy conversion.
        /// </summary>
        const string Signals = "ai 1 1.25\nai 4 -3\n";

        [Fact]
        public void SequenceShowsAndWritesEachBlockWithItsChannels()
        {
            using (var board = new Board(Signals))
            {
                // list {1, 4} bipolar gain 1, convert times 0 and 70000 us asked again, delay
                // mode 1 with a delay time of 0 asked again, 6 sequences, 3 a block, no trigger
                string screen = board.RunInTerminal("Sequence.exe", "Interrupt 1",
                    "Single / 1: Differential", "0", "Sequence size selection", "2",
                    "index 0 channel selection", "1", "index 1 channel selection", "4",
                    "Polarity selection", "1", "Gain selection", "0", "Polarity selection", "1", "Gain selection", "0",
                    "convert time unit", "0", "convert time (10 - 65535)", "0\n70000\n100",
                    "Select delay mode", "1", "delay time unit", "0", "delay time (10 - 65535)", "0\n100",
                    "Number of sequnces", "6", "generating an interrupt", "3",
                    "Series trigger", "0");
                // The refused convert times 0 and 70000 are echoed on the screen before the
                // accepted 100, followed by the next prompt.
                Assert.Matches(@": 0\s+70000\s+100\s+Select delay mode", screen);
                Assert.Matches(@"delay time \(10 - 65535\): 0\s+100\s+Number of sequence", screen);
                // Six sequences at three a block give two interrupts, and each writes three rounds
                // of channels 1 and 4 to samples.txt.
                string block = "Channel[1] = 1.2499\nChannel[4] = -3.0001\nChannel[1] = 1.2499\nChannel[4] = -3.0001\nChannel[1] = 1.2499\nChannel[4] = -3.0001\n";
                Assert.Equal("\nInterrupt 0\n" + block + "\nInterrupt 1\n" + block, File.ReadAllText(Path.Combine(board.Folder, "samples.txt")));
                Assert.Contains("i_PCI3009_AnalogInputStopSequence OK", screen);
                Assert.Contains("i_PCI3009_AnalogInputReleaseSequence OK", screen);
                Assert.Contains("i_CloseBoard OK", screen);
            }
        }

        static cl_PCI3009 Sequence(Board board, List<cl_PCI3009.cl_EventHandlerArgs> events)
        {
            cl_PCI3009 card = board.Open();
            // Events are added under a lock, and the tests read the list under the same lock while
            // they wait.
            card.e_EventHandlerDelegate += (sender, e) => { lock (events) events.Add(e); };
            card.b_EventHandlerInitialised = 1;
            Assert.Equal(0, card.i_AnalogInputInitChannel(1, 0, 0));
            Assert.Equal(0, card.i_AnalogInputInitChannel(4, 0, 0));
            // The list holds channel 4 before channel 1, and the results keep that order.
            Assert.Equal(0, card.i_AnalogInputInitSequence(2, new byte[] { 4, 1 }, 1, 100, 0, 0, 0, 2, 1, 1));
            return card;
        }

        [Fact]
        public void TriggeredAcquisitionStartsAfterTheTriggerEdges()
        {
            using (var board = new Board(Signals + "trigger 100\n"))
            {
                var events = new List<cl_PCI3009.cl_EventHandlerArgs>();
                cl_PCI3009 card = Sequence(board, events);
                byte action = 0, status = 0, state = 0;
                long count = 0;
                Assert.Equal(0, card.i_AnalogInputEnableDisableHardwareTrigger(1, 2, 3, 1));
                Assert.Equal(0, card.i_SetBoardIntRoutineNew());
                Assert.Equal(0, card.i_AnalogInputStartSequence());
                // Two events are awaited after the trigger before its status is read.
                Board.Until(() => { lock (events) return events.Count == 2; });
                Assert.Equal(0, card.i_AnalogInputGetHardwareTriggerStatus(ref action, ref status, ref count, ref state));
                // The status count 3 matches the third argument passed to
                // i_AnalogInputEnableDisableHardwareTrigger.
                Assert.Equal(new long[] { 1, 0, 3 }, new long[] { action, status, count });
                Assert.Equal(0, card.i_AnalogInputStopSequence());
                Assert.Equal(0, card.i_AnalogInputReleaseSequence());
            }
        }

        [Fact]
        public void LegacyRoutineGetsTheBlockInItsLayout()
        {
            using (var board = new Board(Signals))
            {
                var events = new List<cl_PCI3009.cl_EventHandlerArgs>();
                cl_PCI3009 card = Sequence(board, events);
                Assert.Equal(0, card.i_SetBoardIntRoutine());
                Assert.Equal(0, card.i_AnalogInputStartSequence());
                Board.Until(() => { lock (events) return events.Count > 0; });
                cl_PCI3009.cl_EventHandlerArgs block;
                lock (events) block = events[0];
                // The expected block has source 0, mask 4 and two values, one for each channel in
                // the list.
                Assert.Equal(new long[] { 0, 4, 2 }, new long[] { block.dw_InterruptSrc, block.dw_InterruptMask, block.dw_Value.Length });
                double[] volts = new double[2];
                Assert.Equal(0, card.i_AnalogInputConvertDMADigitalToRealAnalogValues(block.dw_LegacyArgs, volts));
                // volts[0] is channel 4's -3 V and volts[1] is channel 1's 1.25 V, in list order,
                // to three decimals.
                Assert.Equal(-3.0, volts[0], 3);
                Assert.Equal(1.25, volts[1], 3);
                Assert.Equal(0, card.i_AnalogInputStopSequence());
            }
        }
    }
}
