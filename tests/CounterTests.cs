using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using PCI3009_NET;
using Xunit;

namespace PCI3009.Tests
{
    public class CounterTests
    {
        static long[] Numbers(string screen, string pattern)
        {
            return Regex.Matches(screen, pattern).Cast<Match>().Select(m => long.Parse(m.Groups[1].Value)).ToArray();
        }

        [Fact]
        public void ReadWriteClearCounterClearsWritesAndReadsBack()
        {
            using (var board = new Board("counter 0\n"))
            {
                string screen = board.Run("ReadWriteClearCounter.exe", "0\n0\n4294967295\n");
                Assert.Contains("i_ClearCounterValue OK\nCounter value = 0\n", screen);
                Assert.Contains("i_Write32BitCounterValue OK\nCounter value = 4294967295\n", screen);
                Assert.Contains("i_CloseBoard OK", screen);
            }
        }

        [Fact]
        public void ReadCounterLatchesTheRunningCount()
        {
            using (var board = new Board("counter -1000\n"))
            {
                string screen = board.Run("ReadCounter.exe", "0\n0\n1\n", terminal: true, firstKey: true, keyAfterMs: 1000);
                long[] values = Numbers(screen, @"Counter latch register 1 value = (\d+)");
                Assert.NotEmpty(values);
                Assert.All(values, v => Assert.InRange(v, 4294960000L, 4294967295L));
                Assert.True(values.Last() < values.First());
                Assert.Contains("i_CloseBoard OK", screen);
            }
        }

        [Fact]
        public void LatchInterruptStoresStrobesAAndBByMask()
        {
            using (var board = new Board("counter 100000\nstrobe 200\n"))
            {
                string screen = board.Run("LatchInterrupt.exe", "0\n0\n1\n0\n", terminal: true, firstKey: true, keyAfterMs: 1000);
                Match last = Regex.Matches(screen, @"Latch A value = (\d+) Counter Latch B value = (\d+) interrupt counter = (\d+)").Cast<Match>().Last();
                Assert.Equal(last.Groups[1].Value, last.Groups[2].Value);
                Assert.True(long.Parse(last.Groups[1].Value) >= 20000);
                Assert.Equal(0, int.Parse(last.Groups[3].Value) % 2);
                Assert.Contains("i_DisableLatchInterrupt OK", screen);
            }
        }

        [Fact]
        public void CounterCallsNeedInitAndCheckTheirRegister()
        {
            using (var board = new Board())
            {
                cl_PCI3009 card = board.Open();
                long value = 0;
                byte status = 0;
                Assert.Equal(-3, card.i_LatchCounter(0));
                Assert.Equal(-3, card.i_Read32BitCounterValue(ref value));
                Assert.Equal(-3, card.i_InitCounter(8, 0x0F, 0x60, 0x0F, 0x60));
                Assert.Equal(0, card.i_InitCounter(0, 0x0F, 0x60, 0x0F, 0x60));
                Assert.Equal(-4, card.i_LatchCounter(2));
                Assert.Equal(-4, card.i_ReadLatchRegisterValue(2, ref value));
                Assert.Equal(0, card.i_LatchCounter(0));
                Assert.Equal(0, card.i_ReadLatchRegisterStatus(0, ref status));
                Assert.Equal(1, status);
                Assert.Equal(0, card.i_ReadLatchRegisterValue(0, ref value));
                Assert.Equal(0, card.i_ReadLatchRegisterStatus(0, ref status));
                Assert.Equal(0, status);
                Assert.Equal(-5, card.i_Read16BitCounterValue(0, ref value)); // 32-bit range
            }
        }

        [Fact]
        public void SixteenBitCountersStatusIndexAndFrequency()
        {
            using (var board = new Board("counter -500\n"))
            {
                cl_PCI3009 card = board.Open();
                long value = 0, real = 0;
                byte b0 = 0, b1 = 0;
                Assert.Equal(0, card.i_InitCounter(16, 0x0F, 0x60, 0x0F, 0x60));
                Assert.Equal(0, card.i_Write16BitCounterValue(1, 40000));
                Assert.Equal(0, card.i_Read16BitCounterValue(1, ref value));
                Assert.InRange(value, 39900, 40000);
                Thread.Sleep(50);
                Assert.Equal(0, card.i_Read16BitCounterValue(0, ref value));
                Assert.InRange(value, 65400, 65535); // counter 0 went below 0
                Assert.Equal(0, card.i_Get16BitCBStatus(ref b0, ref b1));
                Assert.Equal(new byte[] { 1, 0 }, new[] { b0, b1 });
                Assert.Equal(0, card.i_GetUDStatus(ref b0));
                Assert.Equal(0, b0); // counting down

                Assert.Equal(-4, card.i_EnableIndex());
                Assert.Equal(0, card.i_InitIndex(1, 0, 0, 0));
                Assert.Equal(0, card.i_EnableIndex());
                Assert.Equal(0, card.i_GetIndexStatus(ref b0));
                Assert.Equal(-4, card.i_GetReferenceStatus(ref b0));
                Assert.Equal(0, card.i_InitReference(1));
                Assert.Equal(0, card.i_CounterAutoTest(ref b0));
                Assert.Equal(0, b0);

                Assert.Equal(0, card.i_InitFrequencyMeasurement(2, 200, ref real));
                Assert.Equal(0, card.i_EnableFrequencyMeasurement(0));
                Thread.Sleep(300);
                Assert.Equal(0, card.i_ReadFrequencyMeasurement(ref b0, ref b1, ref value));
                Assert.Equal(1, b0);
                Assert.Equal(100, value); // 500 pulses/s for 200 ms
                Assert.Equal(0, card.i_SetDigitalChlOn(0));
                Assert.Equal(0, card.i_SetDigitalChlOff(0));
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
                card.e_EventHandlerDelegate += (sender, e) => { if (e.dw_InterruptSrc == 1 && e.dw_InterruptMask == 4) compared = e.dw_Value[0]; };
                card.b_EventHandlerInitialised = 1;
                Assert.Equal(0, card.i_SetBoardIntRoutineNew());
                Assert.Equal(0, card.i_InitCounter(0, 0x0F, 0x60, 0x0F, 0x60));
                Assert.Equal(-4, card.i_EnableCompareLogic());
                Assert.Equal(0, card.i_InitCompareLogic(100));
                Assert.Equal(0, card.i_EnableCompareLogic());
                Thread.Sleep(400);
                Assert.Equal(100, compared);
                Assert.Equal(0, card.i_ResetBoardIntRoutine());
            }
        }
    }
}
