using System;
using System.IO;
using System.Threading;
using PCI3009_NET;
using Xunit;

namespace PCI3009.Tests
{
    public class AnalogInputTests
    {
        const string Signals = "ai 3 2.5\nai 5 -4\nai 2 7.25\nopen 1\n";

        [Fact]
        public void Read1AnalogInputPollsTheChannelVoltage()
        {
            using (var board = new Board(Signals))
            {
                // single-ended, channel 3, gain 2, unipolar, 100 us, no interrupt
                string screen = board.Run("Read1AnalogInput.exe", "0\n0\n0\n3\n1\n1\n1\n100\n0\n", terminal: true, keyAfterMs: 3000);
                Assert.Contains("Channel 3 = 0x8000 = 2.5000", screen);
                Assert.Contains("i_CloseBoard OK", screen);
            }
        }

        [Fact]
        public void Read1AnalogInputWithInterruptGetsTheValueThroughTheEvent()
        {
            using (var board = new Board(Signals))
            {
                // channel 5, gain 1, bipolar, 20 ms, interrupt
                string screen = board.Run("Read1AnalogInput.exe", "0\n0\n0\n5\n0\n0\n2\n20\n1\n", terminal: true, keyAfterMs: 3000);
                Assert.Contains("Channel 5 = 0x0 = -3.9998", screen);
                Assert.Contains("i_ResetBoardIntRoutine OK", screen);
            }
        }

        [Fact]
        public void Read1AnalogInputReportsAChannelOutsideTheDifferentialRange()
        {
            using (var board = new Board(Signals))
            {
                string screen = board.Run("Read1AnalogInput.exe", "0\n0\n1\n12\n0\n0\n", terminal: true);
                Assert.Contains("i_AnalogInputInitChannel: Error = -2", screen);
                Assert.Contains("i_CloseBoard OK", screen);
            }
        }

        [Fact]
        public void AutoRefreshShowsEachChosenChannelWithItsOwnValue()
        {
            using (var board = new Board(Signals))
            {
                // two channels: 5 (gain 1 bipolar) then 2 (gain 1 unipolar), 100 us
                string screen = board.Run("AutoRefresh.exe", "0\n0\n2\n0\n5\n0\n0\n2\n0\n1\n1\n100\n", terminal: true, keyAfterMs: 3000);
                Assert.Contains("Channel 5 = 0x4CCD = -3.9998V", screen);
                Assert.Contains("Channel 2 = 0xB999 = 7.2500V", screen);
                Assert.Contains("i_AnalogInputStopAutoRefresh OK", screen);
            }
        }

        [Fact]
        public void CompareLogicWritesEachChannelStateToTheFile()
        {
            using (var board = new Board(Signals))
            {
                string screen = board.Run("CompareLogic.exe", "0\n0\n100\n", terminal: true, keyAfterMs: 2000);
                Assert.Contains("i_AnalogInputEnableDisableCompareLogic OK", screen);
                string[] lines = File.ReadAllLines(Path.Combine(board.Folder, "sample03.txt"));
                Assert.Equal("Counter;Channel;Value;Open line;First range;Second range;Third range", lines[0]);
                Assert.EndsWith(";1;0.5000;1;1;0;0", lines[2]);
                Assert.EndsWith(";2;7.2500;0;1;0;0", lines[3]);
            }
        }

        [Fact]
        public void CompareLogicReportsRangesAndOpenLine()
        {
            using (var board = new Board("ai 0 3\nai 1 1.5\nopen 1\n"))
            {
                cl_PCI3009 card = board.Open();
                var package = new cl_PCI3009.cl_AutoRefreshDataPackage();
                byte state = 0;
                long states = 0;
                for (byte channel = 0; channel < 2; channel++)
                {
                    Assert.Equal(0, card.i_AnalogInputInitChannel(channel, 0, 1));
                    Assert.Equal(0, card.i_AnalogInputInitCompareLogic(channel, 3, 1.0, 3, 2.0));
                }
                Assert.Equal(-5, card.i_AnalogInputGetAutoRefreshCompareLogicStates(0, ref package));
                Assert.Equal(0, card.i_AnalogInputEnableDisableCompareLogic(1));
                Assert.Equal(-6, card.i_AnalogInputGetAutoRefreshCompareLogicStates(0, ref package));
                Assert.Equal(0, card.i_AnalogInputStartAutoRefresh(3, 1, 10));
                Assert.Equal(-5, card.i_AnalogInputInitChannel(4, 0, 0));

                Assert.Equal(0, card.i_AnalogInputGetAutoRefreshCompareLogicStates(0, ref package));
                Assert.Equal(new byte[] { 0, 0, 0, 1 }, new[] { package.b_Open, package.b_IsInFirstRange, package.b_IsInSecondRange, package.b_IsInThirdRange });
                Assert.Equal(3.0, package.d_ChannelValue, 3);
                Assert.Equal(0, card.i_AnalogInputGetSingleCompareLogicStates(1, ref state));
                Assert.Equal(1 | 4, state); // open line, second range
                Assert.Equal(0, card.i_AnalogInputGetAllCompareLogicStates(ref states));
                Assert.Equal(3 | 2 << 2, states);
                Assert.Equal(0, card.i_AnalogInputStopAutoRefresh());
            }
        }

        [Fact]
        public void MoreChannelsAreReadAndConvertedInListOrder()
        {
            using (var board = new Board(Signals))
            {
                cl_PCI3009 card = board.Open();
                byte[] channels = { 5, 3 };
                long[] raw = new long[2];
                double[] volts = new double[2];
                Assert.Equal(0, card.i_AnalogInputInitChannel(3, 3, 1));  // gain 10 unipolar: 0-1 V, 2.5 V clamps
                Assert.Equal(-4, card.i_AnalogInputReadMoreChannels(2, channels, 1, 10, 0, raw));
                Assert.Equal(0, card.i_AnalogInputInitChannel(5, 0, 0));
                Assert.Equal(0, card.i_AnalogInputReadMoreChannels(2, channels, 1, 10, 0, raw));
                Assert.Equal(0, card.i_AnalogInputConvertMoreDigitalToRealAnalogValues(2, channels, raw, volts));
                Assert.Equal(-4.0, volts[0], 3);
                Assert.Equal(1.0, volts[1], 3);
                double single = 0;
                Assert.Equal(-3, card.i_AnalogInputConvertDigitalToRealAnalogValue(7, 0, ref single));
                Assert.Equal(-7, card.i_AnalogInputRead1Channel(3, 1, 10, 1, ref raw[0]));
            }
        }

        [Fact]
        public void PotentiometersReadBackWhatWasWritten()
        {
            using (var board = new Board())
            {
                cl_PCI3009 card = board.Open();
                long value = 0;
                Assert.Equal(0, card.i_WritePotis(2, 0x80));
                Assert.Equal(0, card.i_SavePotis());
                Assert.Equal(0, card.i_ReadPotis(2, ref value));
                Assert.Equal(0x80, value);
                Assert.Equal(-2, card.i_ReadPotis(4, ref value));
            }
        }
    }
}
