/*
 * Checks the counter functions through the counter samples and through direct cl_PCI3009 calls.
 * The simulated counter counts at the rate set in the signals text, and a negative rate counts
 * down. Tests that watch a running count wait, with Board.Until or a running pattern, until the
 * count has moved rather than expecting exact readings.
 */
using System.Linq;
using System.Text.RegularExpressions;
using PCI3009_NET;
using Xunit;

namespace PCI3009.Tests
{
    public class CounterTests
    {
        /// <summary>
        /// Parses the first group of each match as a long, in screen order, so tests can compare
        /// readings in the order they were printed.
        /// </summary>
        static long[] Numbers(string screen, string pattern)
        {
            return Regex.Matches(screen, pattern).Cast<Match>().Select(m => long.Parse(m.Groups[1].Value)).ToArray();
        }

        [Fact]
        public void ReadWriteClearCounterClearsWritesAndReadsBack()
        {
            using (var board = new Board("counter 0\n"))
            {
                // text that is not a number is asked again
                string screen = board.Run("ReadWriteClearCounter.exe", "0\n0\nmax\n4294967295\n");
                Assert.Contains("i_ClearCounterValue OK\nCounter value = 0\n", screen);
                // 4294967295 is uint.MaxValue, so the write and read-back cover the full unsigned
                // 32-bit range.
                Assert.Contains("i_Write32BitCounterValue OK\nCounter value = 4294967295\n", screen);
                Assert.Contains("i_CloseBoard OK", screen);
            }
        }

        [Fact]
        public void ReadCounterLatchesTheRunningCount()
        {
            using (var board = new Board("counter -1000\n"))
            {
                // runs until two readings differ
                string screen = board.RunInTerminal("ReadCounter.exe", @"value = (\d+)\b[\s\S]*value = (?!\1\b)\d+",
                    "Press any key", Board.AnyKey, "latch register number", "1");
                // Counting down from 0 wraps to the top of the 32-bit range. Every reading
                // therefore lies between 2^31 and uint.MaxValue, and later readings are smaller.
                long[] values = Numbers(screen, @"Counter latch register 1 value = (\d+)");
                Assert.All(values, v => Assert.InRange(v, 1L << 31, uint.MaxValue)); // counting down from 0
                Assert.True(values.Last() < values.First());
                Assert.Contains("i_CloseBoard OK", screen);
            }
        }

        [Fact]
        public void LatchInterruptStoresStrobesAAndBByMask()
        {
            using (var board = new Board("counter 100000\nstrobe 200\n"))
            {
                // runs until a line shows A and B latched by the same edge
                string screen = board.RunInTerminal("LatchInterrupt.exe", @"Latch A value = ([1-9]\d*) Counter Latch B value = \1 ",
                    "Press any key", Board.AnyKey, "strobe A action level", "1", "strobe B action level", "0");
                // The latched A values must already be in ascending order, since the count rises
                // between strobes.
                long[] values = Numbers(screen, @"Latch A value = (\d+)");
                Assert.Equal(values.OrderBy(v => v), values);
                long[] interrupts = Numbers(screen, @"interrupt counter = (\d+)");
                Assert.Equal(interrupts.Distinct(), interrupts); // each interrupt shown once
                Assert.Contains("i_DisableLatchInterrupt OK", screen);
            }
        }

        [Fact]
        public void SixteenBitCountersStatusAndFrequency()
        {
            using (var board = new Board("counter -500\n"))
            {
                cl_PCI3009 card = board.Open();
                long value = 0, real = 0;
                byte b0 = 0, b1 = 0;
                Assert.Equal(0, card.i_InitCounter(16, 0x0F, 0x60, 0x0F, 0x60));
                Assert.Equal(0, card.i_Write16BitCounterValue(1, 40000));
                Assert.Equal(0, card.i_Read16BitCounterValue(1, ref value));
                // Counter 1 counts down from 40000 at 500 per second, so the read-back lies at or
                // a little below 40000.
                Assert.InRange(value, 30000, 40000);
                // Once counter 0 goes below 0 it wraps into the upper 16-bit range, above 40000.
                // The loop waits for that before the status is read.
                Board.Until(() => card.i_Read16BitCounterValue(0, ref value) == 0 && value > 40000); // counter 0 went below 0
                Assert.Equal(0, card.i_Get16BitCBStatus(ref b0, ref b1));
                Assert.Equal(new byte[] { 1, 0 }, new[] { b0, b1 });
                Assert.Equal(0, card.i_GetUDStatus(ref b0));
                Assert.Equal(0, b0); // counting down

                Assert.Equal(0, card.i_InitFrequencyMeasurement(2, 200, ref real));
                Assert.Equal(0, card.i_EnableFrequencyMeasurement(0));
                // The measurement result is polled until its first status byte reads 1.
                Board.Until(() => card.i_ReadFrequencyMeasurement(ref b0, ref b1, ref value) == 0 && b0 == 1);
                Assert.Equal(100, value); // 500 pulses/s for 200 ms
                Assert.Equal(0, card.i_SetDigitalChlOn(0));
                Assert.Equal(0, card.i_SetDigitalChlOff(0));
                // Switching digital channel 0 on and then off leaves two counter-out lines in that
                // order.
                Assert.Equal("counter-out 1\ncounter-out 0\n", board.Outputs);
            }
        }

        [Fact]
        public void CompareLogicRaisesAnEventWhenTheCountReachesTheValue()
        {
            using (var board = new Board("counter 1000\n"))
            {
                cl_PCI3009 card = board.Open();
                long compared = -1;
                // The handler keeps only events with source 1 and mask 4, so other interrupts of
                // the board leave compared at -1.
                card.e_EventHandlerDelegate += (sender, e) => { if (e.dw_InterruptSrc == 1 && e.dw_InterruptMask == 4) compared = e.dw_Value[0]; };
                card.b_EventHandlerInitialised = 1;
                Assert.Equal(0, card.i_SetBoardIntRoutineNew());
                Assert.Equal(0, card.i_InitCounter(0, 0x0F, 0x60, 0x0F, 0x60));
                Assert.Equal(0, card.i_InitCompareLogic(100));
                Assert.Equal(0, card.i_EnableCompareLogic());
                Board.Until(() => compared >= 0);
                // The event's value is the compare value 100 given to i_InitCompareLogic.
                Assert.Equal(100, compared);
                Assert.Equal(0, card.i_ResetBoardIntRoutine());
            }
        }
    }
}
