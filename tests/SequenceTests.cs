using System.Collections.Generic;
using System.IO;
using System.Threading;
using PCI3009_NET;
using Xunit;

namespace PCI3009.Tests
{
    public class SequenceTests
    {
        const string Signals = "ai 1 1.25\nai 4 -3\n";

        [Fact]
        public void SequenceShowsAndWritesEachBlockWithItsChannels()
        {
            using (var board = new Board(Signals))
            {
                // single-ended, list {1, 4} bipolar gain 1, 5 us is asked again then 100 us, no
                // delay, 6 sequences, 3 a block, no trigger
                string screen = board.Run("Sequence.exe", "0\n0\n0\n2\n1\n4\n1\n0\n1\n0\n0\n5\n100\n0\n6\n3\n0\n", terminal: true, keyAfterMs: 1500);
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
            card.e_EventHandlerDelegate += (sender, e) => { lock (events) events.Add(e); };
            card.b_EventHandlerInitialised = 1;
            Assert.Equal(0, card.i_AnalogInputInitChannel(1, 0, 0));
            Assert.Equal(0, card.i_AnalogInputInitChannel(4, 0, 0));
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
                Assert.Equal(-3, card.i_AnalogInputEnableDisableHardwareTrigger(1, 3, 3, 1));
                Assert.Equal(0, card.i_AnalogInputEnableDisableHardwareTrigger(1, 2, 3, 1));
                Assert.Equal(-3, card.i_AnalogInputStartSequence());
                Assert.Equal(0, card.i_SetBoardIntRoutineNew());
                Assert.Equal(0, card.i_AnalogInputStartSequence());
                Thread.Sleep(150);
                Assert.Equal(0, card.i_AnalogInputGetHardwareTriggerStatus(ref action, ref status, ref count, ref state));
                Assert.Equal(new long[] { 1, 1, 1 }, new long[] { action, status, count });
                lock (events) Assert.Empty(events);
                Thread.Sleep(350);
                lock (events) Assert.Equal(2, events.Count);
                ushort[] data = new ushort[4];
                double[] volts = new double[4];
                Assert.Equal(8, card.ReadSequenceData(8, data));
                Assert.Equal(0, card.i_AnalogInputConvertDMADigitalToRealAnalogValuesNew(2, data, volts));
                Assert.Equal(new[] { -3.0, 1.25 }, new[] { System.Math.Round(volts[0], 3), System.Math.Round(volts[1], 3) });
                Assert.Equal(-3, card.i_AnalogInputReleaseSequence());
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
                Thread.Sleep(300);
                cl_PCI3009.cl_EventHandlerArgs block;
                lock (events) block = events[0];
                Assert.Equal(new long[] { 0, 4, 2 }, new long[] { block.dw_InterruptSrc, block.dw_InterruptMask, block.dw_Value.Length });
                double[] volts = new double[2];
                Assert.Equal(0, card.i_AnalogInputConvertDMADigitalToRealAnalogValues(block.dw_LegacyArgs, volts));
                Assert.Equal(-3.0, volts[0], 3);
                Assert.Equal(1.25, volts[1], 3);
                Assert.Equal(0, card.i_AnalogInputStopSequence());
            }
        }
    }
}
